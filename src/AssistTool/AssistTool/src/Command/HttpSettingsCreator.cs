/*
 * Builds the credentials the port-check request needs and stores them in
 * ConfigurationInfo.HttpSetting. CreateSettings first exports a certificate from the local
 * machine's personal store. Then GetSignString fetches a text and session cookies from AuthURL
 * through GetSignWord and signs that text with a certificate's private key. Both steps choose
 * certificates by the same rule: they skip matches on Resources.CertificateSubjectName that are
 * outside their validity dates, and the last remaining match wins. HttpSetting is assigned only
 * when both steps succeed, so on failure the ConfigurationInfo keeps its earlier value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using AssistTool.src.Common;
using AssistTool.Properties;

namespace AssistTool.src.Command
{
    /// <summary>
    /// HTTP設定情報クラス
    /// </summary>
    public class HttpSettings
    {
        // 証明書情報
        public CertificateInfo Certificate { get; set; }

        // 認証用Cookie
        public List<string> CookieValue { get; set; }
    }

    /// <summary>
    /// 証明書情報クラス
    /// </summary>
    public class CertificateInfo
    {
        // 証明書情報
        public string PEMString;

        // Signぶん
        public string SignString;
    }

    /// <summary>
    /// HTTP設定情報作成クラス
    /// </summary>
    public class HttpSettingsCreator
    {
        /// <summary>
        /// HTTP設定情報作成
        /// </summary>
        /// <param name="info"> 入力情報 </param>
        /// <returns>　作成結果 </returns>
        public PortCheckResult CreateSettings(ref ConfigurationInfo info)
        {
            // Starting with empty strings lets the helpers detect failure by comparing against an
            // empty string after their certificate loops.
            HttpSettings httpSettings = new HttpSettings()
            {
                Certificate = new CertificateInfo()
                {
                    PEMString = "",
                    SignString = "",
                },
                CookieValue = new List<string>(),
            };

            // 証明書の取得
            Logger.Debug("GetCertificateString start.");
            PortCheckResult resultCert = GetCertificateString(ref httpSettings, Resources.CertificateSubjectName);
            if (resultCert != PortCheckResult.SUCCESS)
            {
                Logger.Error("GetCertificateString failed.");
                return resultCert;
            }

            // 署名の作成
            Logger.Debug("GetSignString start.");
            resultCert = GetSignString(ref httpSettings, Resources.CertificateSubjectName, info);
            if (resultCert != PortCheckResult.SUCCESS)
            {
                Logger.Error("GetSignString failed.");
                return resultCert;
            }
            info.HttpSetting = httpSettings;
            
            return PortCheckResult.SUCCESS;
        }

        /// <summary>
        /// 証明書情報取得（PEM）
        /// </summary>
        /// <param name="settings"> 設定情報 </param>
        /// <param name="subjectName"> 証明書サブジェクト名 </param>
        /// <returns> 取得結果 </returns>
        private PortCheckResult GetCertificateString(ref HttpSettings settings, string subjectName)
        {
            X509Store store = null;
            try
            {
                store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.OpenExistingOnly);
                // FindBySubjectName matches any certificate whose subject name contains the
                // string, and validOnly false skips chain validation, so the date test below is
                // the only validity filter.
                X509Certificate2Collection collection = store.Certificates.Find(X509FindType.FindBySubjectName, subjectName, false);

                if (collection.Count <= 0)
                {
                    Logger.Error("find Certificate. not available. FindBySubjectName:" + subjectName);
                    return PortCheckResult.ERR_CERTIFICATE;
                }
                foreach (var item in collection)
                {
                    // Warns once per match whenever more than one certificate matched.
                    if (collection.Count > 1)
                    {
                        Logger.Warn("cert multiple found. this Issuer:" + item.Issuer);
                    }
                    // Compares against local time, matching NotBefore and NotAfter, which are
                    // reported in local time.
                    if (item.NotAfter < DateTime.Now || DateTime.Now < item.NotBefore)
                    {
                        Logger.Warn("find expired certificate. expiration date:" + item.NotBefore.ToString() + " to " + item.NotAfter.ToString());
                        continue;
                    }
                    // Export(Cert) gives the DER bytes, encoded here as Base64 with no PEM header
                    // lines. Each valid match overwrites the previous one, so the last valid match
                    // in the collection is kept.
                    settings.Certificate.PEMString = Convert.ToBase64String(item.Export(X509ContentType.Cert));
                }

                // Still empty means every match was outside its validity dates.
                if (settings.Certificate.PEMString == "")
                {
                    Logger.Error("export pem is empty.");
                    return PortCheckResult.ERR_CERTIFICATE;
                }
            }
            catch (Exception e)
            {
                Logger.Error("create certificate Exception. message:" + e.Message);
                return PortCheckResult.ERR_CERTIFICATE;
            }
            finally
            {
                // The finally closes the store on every path, including the early returns inside
                // the try.
                if (store != null)
                {
                    store.Close();
                }
            }

            return PortCheckResult.SUCCESS;
        }

        /// <summary>
        /// 署名情報取得
        /// </summary>
        /// <param name="settings"> 設定情報 </param>
        /// <param name="subjectName"> 証明書サブジェクト名 </param>
        /// <param name="info"> 入力情報 </param>
        /// <returns> 取得結果 </returns>
        private PortCheckResult GetSignString(ref HttpSettings settings, string subjectName, ConfigurationInfo info)
        {
            PortCheckResult ret;
            // 認証用文字列（代替文字列）の取得
            Task<Tuple<PortCheckResult, string, List<string>>> getAuthText = this.GetSignWord(info.AuthURL);
            // Blocks on the asynchronous GET. Its cookies are stored even when it failed, so
            // CookieValue may hold an empty list while the failure status is returned.
            ret = getAuthText.Result.Item1;
            string signWord = getAuthText.Result.Item2;
            settings.CookieValue = getAuthText.Result.Item3;

            if (ret == PortCheckResult.SUCCESS)
            {
                X509Store store = null;
                try
                {
                    // The signed bytes are the UTF-8 encoding of the auth response body with
                    // GetSignWord's fixed suffix appended.
                    byte[] sendBytes = Encoding.UTF8.GetBytes(signWord);

                    // 署名の作成
                    string retSignFileValue;
                    store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                    store.Open(OpenFlags.OpenExistingOnly);
                    // Same lookup and date filter as GetCertificateString, so both pick
                    // certificates by the same rule.
                    X509Certificate2Collection collection = store.Certificates.Find(X509FindType.FindBySubjectName, subjectName, false);
                    if (collection.Count <= 0)
                    {
                        Logger.Error("find Certificate. not available. FindBySubjectName:" + subjectName);
                        return PortCheckResult.ERR_CERTIFICATE;
                    }
                    foreach (var item in collection)
                    {
                        if (collection.Count > 1)
                        {
                            Logger.Warn("cert multiple found. this Issuer:" + item.Issuer);
                        }
                        if (item.NotAfter < DateTime.Now || DateTime.Now < item.NotBefore)
                        {
                            Logger.Warn("find expired certificate. expiration date:" + item.NotBefore.ToString() + " to " + item.NotAfter.ToString());
                            continue;
                        }
                        // PrivateKey is cast to RSACryptoServiceProvider; a missing private key or
                        // another key type makes this block throw, and the catch returns
                        // ERR_CERTIFICATE.
                        using (var csp = (RSACryptoServiceProvider)item.PrivateKey)
                        {
                            // A new provider is opened on the same key container, copying its
                            // name, key number and machine-store flag; UseExistingKey makes it
                            // fail rather than create a new key if the container is gone.
                            var param = new CspParameters();
                            param.ProviderType = 24;
                            param.KeyContainerName = csp.CspKeyContainerInfo.KeyContainerName;
                            param.KeyNumber = (int)(csp.CspKeyContainerInfo.KeyNumber);
                            if (csp.CspKeyContainerInfo.MachineKeyStore)
                            {
                                param.Flags = CspProviderFlags.UseMachineKeyStore;
                            }
                            // |= keeps UseMachineKeyStore when it was set above.
                            param.Flags |= CspProviderFlags.UseExistingKey;

                            // 鍵コンテナ名が無い鍵(Mono)は、その鍵自身で署名する
                            using (var newCsp = string.IsNullOrEmpty(param.KeyContainerName) ? csp : new RSACryptoServiceProvider(param))
                            {
                                // SignData with the "SHA256" name hashes the bytes with SHA-256
                                // and signs them with PKCS#1 v1.5 padding.
                                byte[] signFileBytes = newCsp.SignData(sendBytes, "SHA256");
                                // BitConverter gives uppercase hex pairs joined by dashes, so
                                // bytes 0x0A, 0xFF become "0A-FF" and then "0AFF".
                                retSignFileValue = BitConverter.ToString(signFileBytes).Replace("-", string.Empty);
                            }
                        }

                        // As with the certificate export, each valid match overwrites the
                        // signature, so the signature of the last valid match is kept.
                        settings.Certificate.SignString = retSignFileValue;
                    }

                    // Empty here means no match was inside its validity dates.
                    if (settings.Certificate.SignString == "")
                    {
                        Logger.Error("sign is empty.");
                        return PortCheckResult.ERR_CERTIFICATE;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("create certificate Exception. message:" + e.Message);
                    return PortCheckResult.ERR_CERTIFICATE;
                }
                finally
                {
                    if (store != null)
                    {
                        store.Close();
                    }
                }

                return ret;
            }

            // Reached when GetSignWord failed; its status, such as ERR_AUTHENTICATION or
            // ERR_SERVER_NOT_FOUND, passes up unchanged.
            return ret;
        }

        /// <summary>
        /// 認証情報取得
        /// </summary>
        /// <param name="authURL"> 認証用URL </param>
        /// <returns> 取得結果 </returns>
        private async Task<Tuple<PortCheckResult, string, List<string>>> GetSignWord(string authURL)
        {
            string retText = "";
            PortCheckResult retStatus = PortCheckResult.SUCCESS;
            List<string> retCookieList = new List<string>();

            // Sets the process-wide protocol again, as PostRequest does.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            using (var handler = new HttpClientHandler
            {
                UseCookies = false,
                UseProxy = false,
            })
            {
                using (HttpClient client = new HttpClient(handler))
                {
                    try
                    {
                        // アクセス
                        using (HttpResponseMessage response = await client.GetAsync(authURL))
                        {
                            // Status mapping follows ValueConverter: only 200 continues, and the
                            // body is read only on success.
                            retStatus = ValueConverter.HttpStatusCodeToPortCheckResult(response.StatusCode);
                            if (retStatus == PortCheckResult.SUCCESS)
                            {
                                retText = await response.Content.ReadAsStringAsync();
                                if (retText == null || retText == "")
                                {
                                    Logger.Debug("response body is empty.");
                                    retStatus = PortCheckResult.ERR_SERVER_NOT_FOUND;
                                }
                                else
                                {
                                    // A fixed suffix is appended to the returned text; the
                                    // signature made in GetSignString covers the text with this
                                    // suffix.
                                    retText += "XDCAMair";

                                    // GetValues throws when the response has no Set-Cookie header,
                                    // and the catch below then turns the call into
                                    // ERR_SERVER_NOT_FOUND even though the body was read.
                                    foreach (var param in response.Headers.GetValues("Set-Cookie"))
                                    {
                                        retCookieList.Add(param);
                                    }
                                }
                            }
                            else
                            {
                                Logger.Error("GET auth response error. code:" + response.StatusCode.ToString());
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error("GET /portcheck/auth Exception. message:" + e.Message);
                        // Any exception, a failed connection or a missing Set-Cookie header
                        // included, ends as ERR_SERVER_NOT_FOUND with whatever cookies were
                        // gathered before it.
                        retStatus = PortCheckResult.ERR_SERVER_NOT_FOUND;
                    }
                }
            }

            return new Tuple<PortCheckResult, string, List<string>>(retStatus, retText, retCookieList);
        }
    }
}
