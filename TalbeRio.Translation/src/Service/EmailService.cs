/*
 * Sends an HTML mail over SMTP using the stored configuration's mail settings. Send connects,
 * authenticates only when login and password are both set, builds the sender and recipients,
 * sends, then disconnects; a failure is logged and swallowed, so callers cannot tell whether the
 * mail went out.
 */
using System;
using EPiServer.Web;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;

namespace TalbeRio.Translation.Service
{
    /// <summary>
    /// Sends a mail to the given addresses through the mail server of the adaptor's configuration.
    /// </summary>
    public class EmailService
    {
        public void Send(string subject, string body, string[] to)
        {
            GLConfiguration config = Manager.getConfiguration();
            // Only null skips sending; an empty server name still goes on to Connect.
            if (config.mailServer == null)
            {
                return;
            }
            try
            {
                using (var client = new SmtpClient())
                {
                    // Zero or negative ports become 0, which lets MailKit pick the default port,
                    // and Auto lets it choose TLS from the port and the server.
                    client.Connect(config.mailServer, (config.mailPort > 0 ? config.mailPort : 0), SecureSocketOptions.Auto);
                    if (!String.IsNullOrWhiteSpace(config.mailLogin) && !String.IsNullOrWhiteSpace(config.mailPassword))
                    {
                        client.Authenticate(config.mailLogin, config.mailPassword);
                    }
                    var message = new MimeMessage();
                    if (String.IsNullOrWhiteSpace(config.mailLogin))
                    {
                        message.From.Add(new MailboxAddress("notifications.example", "notifications@" + SiteDefinition.Current.SiteUrl.DnsSafeHost));
                    }
                    else
                    {
                        message.From.Add(new MailboxAddress(config.mailLogin, (config.mailLogin.Contains("@") ? config.mailLogin : config.mailLogin + "@" + SiteDefinition.Current.SiteUrl.DnsSafeHost)));
                    }
                    foreach (string r in to)
                    {
                        // Each entry is trimmed and used as both name and address; a null entry
                        // throws and is logged below.
                        message.To.Add(new MailboxAddress(r.Trim(), r.Trim()));
                    }
                    message.Subject = subject;
                    message.Body = new BodyBuilder { HtmlBody = body }.ToMessageBody();
                    client.Send(message);
                    client.Disconnect(true);
                }
            }
            catch (Exception e)
            {
                Manager.log(Constants.LOG_ERROR, "Problem sending email.", "EmailService.Send(" + config.mailServer + ":" + config.mailPort + ")", e);
            }
        }
    }
}
