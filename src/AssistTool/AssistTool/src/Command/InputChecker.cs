/*
 * Decides whether the host text is usable before any request is sent: empty text fails, IP
 * literals pass without lookup, and DNS-style names pass only if they resolve. Every failure is
 * logged and returns false rather than throwing.
 */
using System;
using System.Net;
using AssistTool.src.Common;
using AssistTool.Properties;

namespace AssistTool.src.Command
{
    internal class InputChecker
    {
        public static bool DNSCheck(string value)
        {
            bool retBool = false;
            if (value != "")
            {
                try
                {
                    UriHostNameType checkType = Uri.CheckHostName(value);
                    switch (checkType)
                    {
                        case UriHostNameType.Unknown:
                        case UriHostNameType.Basic:
                            // Unknown covers null and malformed text, and Basic covers names that
                            // Uri accepts but not as DNS names or IP addresses; both are forced
                            // into the catch.
                            throw new FormatException();
                        case UriHostNameType.IPv4:
                        case UriHostNameType.IPv6:
                            break;
                        case UriHostNameType.Dns:
                            Dns.GetHostAddresses(value);
                            break;
                        default:
                            break;
                    }
                    retBool = true;
                }
                catch (Exception e)
                {
                    Logger.Error("DNSCheck Exception. msg:" + e.Message);
                }
            }
            return retBool;
        }
    }
}
