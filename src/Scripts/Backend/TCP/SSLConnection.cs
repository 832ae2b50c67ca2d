/*
 * Adds TLS to the TCP connection. CreateStream first lets the base open the plain stream, then
 * wraps it in an SslStream and authenticates as a client against host. GetStream then hands the
 * SSL stream to the base for reads and writes. A server certificate is accepted only when
 * validation reports no policy errors, and an authentication failure is logged and rethrown.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace TaltaTix.Backend.TCP
{
    class SSLConnection : TCPConnection
    {
		private SslStream sslStream;
		private readonly SSLCertificate certificate;

		public SSLConnection(Connection connection, SSLCertificate sslCertificate, OnEvent callback) : base(connection, callback)
		{
			certificate = sslCertificate;
		}

		/// <summary>
		/// Any policy error, such as a name mismatch, a chain problem or a missing certificate,
		/// rejects the handshake and logs the error flags.
		/// </summary>
		bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
				return true;

			UnityEngine.Debug.LogErrorFormat("[{0}] Certificate error: {1}", connection.Type, sslPolicyErrors);
			return false;
		}
		
		protected override Stream GetStream()
		{
			return sslStream;
		}
		/// <summary>
		/// Availability is read from the plain stream, because SslStream has no DataAvailable
		/// property.
		/// </summary>
		protected override bool IsStreamDataAvailable()
		{
			return stream.DataAvailable;
		}

		protected override void CreateStream()
		{
			base.CreateStream();

			// With loaded client certificates, TLS 1.2 is required and revocation is not checked;
			// without them, the default protocol and settings apply.
			try
			{
				// Create an SSL stream that will close the client's stream.
				sslStream = new SslStream(stream, false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
				
				// The server name must match the name on the server certificate.
				if(certificate != null)
					sslStream.AuthenticateAsClient(host, certificate.Certificates, SslProtocols.Tls12, false);
				else
					sslStream.AuthenticateAsClient(host);
			}
			catch(Exception exception)
			{
                UnityEngine.Debug.LogErrorFormat("[{0}] Exception: {1}", connection.Type, exception.Message);
				
				// The inner message is logged only when it adds text beyond the outer message.
				if(exception.InnerException != null && exception.InnerException.Message != exception.Message)
				{
					UnityEngine.Debug.LogErrorFormat("[{0}] Inner exception: {1}", connection.Type, exception.InnerException.Message);					
				}

				// Rethrowing leaves connection failure handling to the caller of CreateStream.
				throw;
			}
		}
	}
}
