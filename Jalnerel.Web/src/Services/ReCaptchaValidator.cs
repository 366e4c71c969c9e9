/*
 * Checks a reCAPTCHA response token by posting it with the stored secret key as a form to Google's
 * siteverify endpoint, then returns the success flag parsed from the JSON reply into
 * RecaptchaResponseMessage.
 */
namespace Jalnerel.Web.Services
{
    using System;
    using System.Net;
    using System.Text;
    using System.IO;

    
    using Newtonsoft.Json;

    /// <summary>
    /// Lowercase and underscore property names mirror the verify reply's JSON fields.
    /// </summary>
    public class RecaptchaResponseMessage
    {
        public bool success { get; set; }
        public DateTime challenge_ts { get; set; }
        public string hostname { get; set; }
    }

    public class ReCaptchaValidator
    {
        public const string PostValueKey = "g-recaptcha-response";
        private const string ValidationUrl = "https://www.google.com/recaptcha/api/siteverify";

        private string privateKey;

        public ReCaptchaValidator(string privateKey)
        {
            this.privateKey = privateKey;
        }

        public bool Validate(string captchaResponse)
        {
            var req = (HttpWebRequest)WebRequest.Create(ValidationUrl);
            // Both values are URL-encoded, so a '&' or '+' in either one stays inside its field.
            byte[] postBytes = Encoding.UTF8.GetBytes(string.Format("secret={0}&response={1}", Uri.EscapeDataString(privateKey), Uri.EscapeDataString(captchaResponse)));
            req.Method = "POST";
            // ContentLength is the byte count of the UTF-8 body and is set before the request
            // stream is opened.
            req.ContentLength = postBytes.Length;
            req.ContentType = "application/x-www-form-urlencoded";
            
            // Write data
            using (Stream postStream = req.GetRequestStream())
            {
                postStream.Write(postBytes, 0, postBytes.Length);
            }

            // Read response
            using (Stream responseStream = req.GetResponse().GetResponseStream())
            using (var sr = new StreamReader(responseStream))
            {
                // Any non-success HTTP status makes GetResponse throw a WebException, so this
                // point is reached only with a reply body.
                var response = JsonConvert.DeserializeObject<RecaptchaResponseMessage>(sr.ReadToEnd());
                return response.success;
            }
        }
    }
}
