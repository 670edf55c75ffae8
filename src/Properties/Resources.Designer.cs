namespace AssistTool.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスを ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AssistTool.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   すべてのリソースを検索するために、現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   OVPN接続チェック用のAssist証明書Subject.CN=の値 を検索します。
        /// </summary>
        internal static string CertificateSubjectName {
            get {
                return ResourceManager.GetString("CertificateSubjectName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   認証に失敗しました。パッチのダウンロードが行えません。 を検索します。
        /// </summary>
        internal static string ErrMsgAuthentication {
            get {
                return ResourceManager.GetString("ErrMsgAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバに接続できません。パッチのダウンロードが行えません。 を検索します。
        /// </summary>
        internal static string ErrMsgConnectServer {
            get {
                return ResourceManager.GetString("ErrMsgConnectServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   証明書の生成に失敗しました。パッチのダウンロードが行えません。 を検索します。
        /// </summary>
        internal static string ErrMsgCreateCertificate {
            get {
                return ResourceManager.GetString("ErrMsgCreateCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   不正なホスト名の取得に失敗しました。レジストリを確認してください。 を検索します。
        /// </summary>
        internal static string ErrMsgInvalidHostName {
            get {
                return ResourceManager.GetString("ErrMsgInvalidHostName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   トランザクションログファイルが見つかりません。トランザクションログファイルが削除されていないか、レジストリ（HKLM/software/Sony Corporation/AssistTool/TransactionLogDirectoryPath）を確認して下さい。 を検索します。
        /// </summary>
        internal static string ErrMsgNotFoundOpenVPNFile {
            get {
                return ResourceManager.GetString("ErrMsgNotFoundOpenVPNFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバがアクセスを制限しています。回線を変更後に、再度お試し下さい。 を検索します。
        /// </summary>
        internal static string ErrMsgServerAccessLimit {
            get {
                return ResourceManager.GetString("ErrMsgServerAccessLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバのアドレス名を解決できません。ネットワークの接続状況を確認してください。 を検索します。
        /// </summary>
        internal static string ErrMsgServerDNSResolution {
            get {
                return ResourceManager.GetString("ErrMsgServerDNSResolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバ通信中にタイムアウトが発生しました。ネットワークの接続状況を確認してください。 を検索します。
        /// </summary>
        internal static string ErrMsgServerTimeout {
            get {
                return ResourceManager.GetString("ErrMsgServerTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   トランザクションログファイル格納フォルダのパス を検索します。
        /// </summary>
        internal static string OpenVPNLogDirectoryPath {
            get {
                return ResourceManager.GetString("OpenVPNLogDirectoryPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   2000 を検索します。
        /// </summary>
        internal static string TimeOutPortCheckOneCheck_msec {
            get {
                return ResourceManager.GetString("TimeOutPortCheckOneCheck_msec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   1000 を検索します。
        /// </summary>
        internal static string TimeOutTCPConnect_msec {
            get {
                return ResourceManager.GetString("TimeOutTCPConnect_msec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   600 を検索します。
        /// </summary>
        internal static string TimeOutTCPSendReceive_msec {
            get {
                return ResourceManager.GetString("TimeOutTCPSendReceive_msec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   1000 を検索します。
        /// </summary>
        internal static string TimeOutUDPReceive_msec {
            get {
                return ResourceManager.GetString("TimeOutUDPReceive_msec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   1000 を検索します。
        /// </summary>
        internal static string TimeOutUDPSend_msec {
            get {
                return ResourceManager.GetString("TimeOutUDPSend_msec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   データ送信先の既定のURL を検索します。
        /// </summary>
        internal static string UrlDefaultURL {
            get {
                return ResourceManager.GetString("UrlDefaultURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   hlsapi/angel/service/auth_cert/asstool_authentication_cert を検索します。
        /// </summary>
        internal static string UrlGetAPIAuth {
            get {
                return ResourceManager.GetString("UrlGetAPIAuth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   hlsapi/angel/service/match_checkconnect_openvpn/put_openvpn_checkconnect を検索します。
        /// </summary>
        internal static string UrlPostAPIOpenvpn {
            get {
                return ResourceManager.GetString("UrlPostAPIOpenvpn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   hlsapi/angel/service/match_checkconnect_streaming/post_streaming_checkconnect を検索します。
        /// </summary>
        internal static string UrlPostAPIStreaming {
            get {
                return ResourceManager.GetString("UrlPostAPIStreaming", resourceCulture);
            }
        }
    }
}
