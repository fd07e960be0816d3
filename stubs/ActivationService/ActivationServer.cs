// Stand-in for the product activation web service (the SOAP 1.1 operation "activate" of
// ActivateproductService.activateProductSoap). It listens on this machine only and refuses every
// activation: it answers false and never registers anything.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ActivationService
{
    public class ActivationServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Tempuri = "http://tempuri.org/";

        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// prefix: where to listen, e.g. "http://127.0.0.1:4523/".
        /// </summary>
        public ActivationServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                // The listener was closed.
                return;
            }

            XElement answer;
            try
            {
                XElement operation = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                if (operation.Name != Tempuri + "activate" || operation.Element(Tempuri + "code") == null)
                    throw new InvalidOperationException("Unknown operation " + operation.Name);
                answer = new XElement(Tempuri + "activateResponse", new XElement(Tempuri + "activateResult", false));
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                answer = new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Client"),
                    new XElement("faultstring", ex.Message));
                context.Response.StatusCode = 500;
            }

            byte[] body = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer))).ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:4523/";
            using (ActivationServer server = new ActivationServer(prefix))
            {
                server.Start();
                Console.WriteLine("Activation stand-in listening on " + prefix + " (refuses every activation) until it is stopped (Ctrl+C).");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
