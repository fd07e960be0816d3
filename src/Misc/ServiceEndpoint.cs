using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// Binding and address of the web-service clients, read from the settings file under the
    /// contract's configuration name (e.g. "LogError.logErrorSoap").
    /// </summary>
    public static class ServiceEndpoint
    {
        public static Binding GetBinding(string contract)
        {
            // An https address needs transport security; anything else is plain basic HTTP.
            return new BasicHttpBinding(GetAddress(contract).Uri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
        }

        public static EndpointAddress GetAddress(string contract)
        {
            return new EndpointAddress(ConfigurationManager.AppSettings[contract]);
        }
    }
}
