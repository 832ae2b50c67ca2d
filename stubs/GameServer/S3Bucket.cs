// Stand-in for the Amazon S3 bucket the client uploads shared screenshots to: a browser-form POST (multipart form with
// the key, the signed policy and the file) to /s3/<bucket> stores the file under its key, answered 204 as S3 does;
// GET /s3/<bucket>/<key> returns it. A form without its policy, signature or file is refused with 400.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace GameServer
{
    /// <summary>
    /// Keeps uploaded objects in memory for the life of the process, keyed by bucket and key, and
    /// parses the multipart body itself to find the form fields.
    /// </summary>
    public static class S3Bucket
    {
        private static readonly string[] required = { "key", "policy", "x-amz-signature", "x-amz-credential", "file" };
        private static readonly ConcurrentDictionary<string, byte[]> objects = new ConcurrentDictionary<string, byte[]>();

        public static bool Handles(string path)
        {
            return path.StartsWith("/s3/", StringComparison.Ordinal);
        }

        // The reply body; sets the status code.
        public static byte[] Serve(HttpListenerContext ctx, string path)
        {
            string bucket = path.Substring("/s3/".Length).Trim('/');
            if (ctx.Request.HttpMethod != "POST")
            {
                bool found = objects.TryGetValue(bucket, out byte[] stored);
                ctx.Response.StatusCode = found ? 200 : 404;
                return found ? stored : new byte[0];
            }
            Dictionary<string, byte[]> form = Form(ctx.Request);
            // Only whether these fields are present is checked; S3 also verifies the signature
            // against the policy and answers 403 when they don't match, while this stub accepts
            // any value.
            foreach (string field in required)
            {
                if (!form.ContainsKey(field))
                {
                    ctx.Response.StatusCode = 400;
                    return Encoding.UTF8.GetBytes("<Error><Code>InvalidArgument</Code><Message>missing " + field + "</Message></Error>");
                }
            }
            string key = Encoding.UTF8.GetString(form["key"]);
            objects[bucket + "/" + key] = form["file"];
            Program.Log("http", $"s3 stored {bucket}/{key} ({form["file"].Length} bytes)");
            ctx.Response.StatusCode = 204;
            return new byte[0];
        }

        // The parts of a multipart/form-data body by field name.
        private static Dictionary<string, byte[]> Form(HttpListenerRequest request)
        {
            var form = new Dictionary<string, byte[]>();
            string type = request.ContentType ?? "";
            int at = type.IndexOf("boundary=", StringComparison.Ordinal);
            if (at < 0)
            {
                return form;
            }
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(at + "boundary=".Length).Trim('"'));
            byte[] body;
            using (var copy = new MemoryStream())
            {
                request.InputStream.CopyTo(copy);
                body = copy.ToArray();
            }
            int start = IndexOf(body, boundary, 0);
            while (start >= 0)
            {
                int headers = start + boundary.Length + 2;
                int next = IndexOf(body, boundary, headers);
                int blank = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headers);
                if (next < 0 || blank < 0 || blank > next)
                {
                    break;
                }
                string head = Encoding.UTF8.GetString(body, headers, blank - headers);
                int name = head.IndexOf("name=\"", StringComparison.Ordinal) + "name=\"".Length;
                int content = blank + 4;
                int length = Math.Max(0, next - 2 - content);
                byte[] value = new byte[length];
                Array.Copy(body, content, value, 0, length);
                form[head.Substring(name, head.IndexOf('"', name) - name)] = value;
                start = next;
            }
            return form;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
