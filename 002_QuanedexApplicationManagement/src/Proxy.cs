/*
 * Describes a proxy server with optional credentials and a SourceId tag, and converts it to an
 * IWebProxy for outgoing requests.
 */
using System;
using System.Net;
using System.Xml.Serialization;

namespace Quanedex.ApplicationManagement;

public class Proxy
{
    public const string SourceIdLohnabzug = "Lohnabzug";
    public const string SourceIdAppmgConfig = "Config";
    public const string SourceIdEnvironment = "Env";

    public Proxy(string sourceId, Uri server, string user, string password)
    {
        SourceId = sourceId;
        Server = server;
        User = user;
        Password = password;
    }

    public string SourceId { get; }
    public Uri Server { get; }
    public string User { get; }
    public string Password { get; }

    public IWebProxy ToWebProxy()
    {
        // Credentials are attached only when both User and Password are non-null; if either is
        // missing, the proxy is used without credentials.
        return new WebProxy(Server)
        {
            Credentials = (User != null && Password != null)
                ? new NetworkCredential(User, Password)
                : null
        };
    }

    public override string ToString()
    {
        // Prints the server alone, so the password does not appear in text output.
        return Server.ToString();
    }
}
