// Stand-in for the mail server of the error and log sends, which cannot be had: a plain SMTP server on
// the SmtpServer package that offers STARTTLS with a self-signed certificate for CN=localhost, made at
// start and written as localhost.cer into the messages folder, asks no authentication and saves each
// message it receives as a .eml file in that folder.
//   dotnet run --project stubs/MailServer -- [folder, default mail] [port, default 25]
using System.Buffers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SmtpServer;
using SmtpServer.ComponentModel;
using SmtpServer.Protocol;
using SmtpServer.Storage;

string folder = args.Length > 0 ? args[0] : "mail";
int port = args.Length > 1 ? int.Parse(args[1]) : 25;
Directory.CreateDirectory(folder);

using RSA key = RSA.Create(2048);
var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var names = new SubjectAlternativeNameBuilder();
names.AddDnsName("localhost");
request.CertificateExtensions.Add(names.Build());
using X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
File.WriteAllBytes(Path.Combine(folder, "localhost.cer"), created.Export(X509ContentType.Cert));
// Read back from PKCS#12 so the key is usable by the TLS stream on Windows as well.
X509Certificate2 certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pkcs12), null);

ISmtpServerOptions options = new SmtpServerOptionsBuilder()
    .ServerName("localhost")
    .Endpoint(endpoint => endpoint.Port(port, false).Certificate(certificate))
    .Build();
var services = new ServiceProvider();
services.Add(new FolderMessageStore(folder));
Console.WriteLine("Listening on port " + port + ", saving messages in " + Path.GetFullPath(folder));
await new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);

class FolderMessageStore(string folder) : MessageStore
{
    int count;

    public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
    {
        string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref count) + ".eml");
        using (FileStream stream = File.Create(file))
        {
            foreach (ReadOnlyMemory<byte> segment in buffer)
            {
                await stream.WriteAsync(segment, cancellationToken);
            }
        }
        Console.WriteLine("From " + transaction.From.User + "@" + transaction.From.Host + " to " +
            string.Join(", ", transaction.To.Select(to => to.User + "@" + to.Host)) + ": " + file);
        return SmtpResponse.Ok;
    }
}
