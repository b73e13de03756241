// Stand-in for the print shop's web service, which can't be had here: the client service behind
// ClientService.Url, the storage hosts' upload pages, the customer and account web pages
// (CustomerSrvWebPage.Host, DevMgtWebPage.Host) and the update folder. A console program on
// HttpListener at http://127.0.0.1:<Port>/, the port taken from its App.config.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ClientServiceStub
{
    /// <summary>
    /// 路由：POST /ClientService/&lt;方法名&gt; 为服务调用(表单参数，DataSet 以带架构的 XML 传递)；
    /// POST /upload/... 为照片上传；/customer/、/devmgt/ 为客户网页；/update/、/notice/ 为静态文件。
    /// </summary>
    public static class Program
    {
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        public static void Main()
        {
            string prefix = "http://127.0.0.1:" + (ConfigurationManager.AppSettings["Port"] ?? "8642") + "/";
            Start(prefix);
            Console.WriteLine("ClientService stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// 读入固定数据并在 prefix(如 http://127.0.0.1:8642/)上监听；请求在一个后台线程上逐个处理。
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            Service.Load(Path.Combine(BaseDir, "data"), prefix);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Requests are handled one after another on this single background thread, which is
            // why Service needs no locks.
            Thread thread = new Thread(() => Serve(listener));
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // 监听已停止
                }
                Handle(context);
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            bool post = request.HttpMethod == "POST";
            int status = 200;
            string type = "text/plain";
            object result;
            try
            {
                if (post && path.StartsWith("/ClientService/", StringComparison.Ordinal))
                {
                    result = Service.Call(path.Substring("/ClientService/".Length), ReadForm(request));
                    // A DataSet is written below as XML with its schema, the form PostSet reads. A
                    // string goes out as UTF-8 plain text for PostText.
                    type = result is DataSet ? "text/xml" : type;
                }
                else if (post && path.StartsWith("/upload/", StringComparison.Ordinal))
                {
                    result = Upload(request, out status);
                }
                else if (path.StartsWith("/customer/", StringComparison.Ordinal) || path.StartsWith("/devmgt/", StringComparison.Ordinal))
                {
                    result = Page(request, out status);
                    type = "text/html";
                }
                else if (path.StartsWith("/update/", StringComparison.Ordinal) || path.StartsWith("/notice/", StringComparison.Ordinal))
                {
                    result = ReadFile(path, out type, out status);
                }
                else
                {
                    status = 404;
                    result = "Not Found";
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                status = 403;
                result = ex.Message;
            }
            catch (Exception ex)
            {
                status = 500;
                result = ex.Message;
            }

            byte[] bytes = result as byte[];
            if (result is DataSet)
            {
                MemoryStream stream = new MemoryStream();
                ((DataSet)result).WriteXml(stream, XmlWriteMode.WriteSchema);
                bytes = stream.ToArray();
            }
            bytes = bytes ?? Encoding.UTF8.GetBytes(Convert.ToString(result));
            HttpListenerResponse response = context.Response;
            response.StatusCode = status;
            response.ContentType = type.StartsWith("text/", StringComparison.Ordinal) ? type + "; charset=utf-8" : type;
            response.ContentLength64 = bytes.Length;
            try
            {
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
                // 客户端已断开
            }
        }

        /// <summary>
        /// 读 application/x-www-form-urlencoded 的表单。不用 System.Web 的 HttpUtility：Mono 中它会改动
        /// 本进程的配置系统，同一进程里的客户端随后就读不到 appSettings。
        /// </summary>
        private static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            NameValueCollection form = new NameValueCollection();
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            foreach (string pair in body.Split('&'))
            {
                int equal = pair.IndexOf('=');
                if (equal > 0)
                {
                    // Pairs lacking '=' or a name are dropped. Values are URL-decoded, so a +
                    // becomes a space.
                    form.Add(WebUtility.UrlDecode(pair.Substring(0, equal)), WebUtility.UrlDecode(pair.Substring(equal + 1)));
                }
            }
            return form;
        }

        /// <summary>
        /// 照片上传：只在 sign 属于客户 cid 时保存到 uploads/&lt;cid&gt;/&lt;oid&gt;/&lt;sid&gt;.jpg。
        /// </summary>
        private static string Upload(HttpListenerRequest request, out int status)
        {
            byte[] file;
            NameValueCollection fields = ReadMultipart(request, out file);
            DataRow customer = Service.CustomerBySign(fields["sign"]);
            Guid customerId, orderId;
            string sid = fields["sid"] ?? string.Empty;
            status = 403;
            // A bad sign or a mismatched cid is refused before the parameter checks, so such a
            // request never writes a file.
            if (customer == null || !Guid.TryParse(fields["cid"], out customerId) || !customerId.Equals(customer["CustomerId"]))
            {
                return "签名与客户不符，拒绝上传";
            }
            status = 400;
            if (file == null || !Guid.TryParse(fields["oid"], out orderId) || !Regex.IsMatch(sid, "^[A-Za-z0-9-]+$"))
            {
                return "上传参数不全";
            }
            string dir = Path.Combine(BaseDir, "uploads", customerId.ToString("N"), orderId.ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, sid + ".jpg"), file);
            Service.FileArrived(customerId, orderId, sid);
            status = 200;
            return "OK";
        }

        /// <summary>
        /// 读 multipart/form-data：文本字段(连同查询串参数)放进返回的集合，文件部分的内容放进 file。
        /// </summary>
        private static NameValueCollection ReadMultipart(HttpListenerRequest request, out byte[] file)
        {
            NameValueCollection fields = new NameValueCollection(request.QueryString);
            file = null;
            Match boundary = Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)");
            if (!boundary.Success)
            {
                return fields;
            }
            // 正文前补一个 \r\n，使每个分隔符都是 \r\n--boundary
            MemoryStream stream = new MemoryStream();
            stream.Write(new byte[] { 13, 10 }, 0, 2);
            request.InputStream.CopyTo(stream);
            byte[] data = stream.ToArray();
            byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary.Groups[1].Value);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(data, delimiter, 0);
            while (pos >= 0)
            {
                // start skips the delimiter and the CRLF after it. The closing delimiter, followed
                // by --, has no next delimiter, so the loop ends there.
                int start = pos + delimiter.Length + 2;
                int next = IndexOf(data, delimiter, start);
                int end = IndexOf(data, headerEnd, start);
                if (next < 0 || end < 0 || end > next)
                {
                    break;
                }
                string headers = Encoding.UTF8.GetString(data, start, end - start);
                Match name = Regex.Match(headers, "[; ]name=\"([^\"]*)\"");
                if (headers.Contains("filename="))
                {
                    // The body runs from just past the blank line to the next delimiter. If
                    // several parts carry a filename, only the last one is kept.
                    file = new byte[next - end - 4];
                    Buffer.BlockCopy(data, end + 4, file, 0, file.Length);
                }
                else if (name.Success)
                {
                    fields[name.Groups[1].Value] = Encoding.UTF8.GetString(data, end + 4, next - end - 4);
                }
                pos = next;
            }
            return fields;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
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

        /// <summary>
        /// 客户网页(登录后转到 returnurl、在线相册、在线充值)：写出签名所属的客户和所请求的内容；签名无效则拒绝。
        /// </summary>
        private static string Page(HttpListenerRequest request, out int status)
        {
            NameValueCollection query = request.QueryString;
            string path = request.Url.AbsolutePath.ToLowerInvariant();
            string sign = query["sign"];
            string asked = null;
            if (path == "/customer/login.aspx")
            {
                asked = "请求的页面：" + query["returnurl"];
            }
            else if (path == "/customer/photogallery/")
            {
                asked = "我的在线相册";
            }
            else if (path == "/devmgt/payment/" && query["action"] == "req")
            {
                // val = 金额,签名
                string[] val = (query["val"] ?? string.Empty).Split(new[] { ',' }, 2);
                decimal amount;
                sign = val.Length == 2 ? val[1] : null;
                if (decimal.TryParse(val[0], NumberStyles.Number, CultureInfo.InvariantCulture, out amount) && amount > 0)
                {
                    asked = "在线充值，金额：" + amount.ToString("0.00", CultureInfo.InvariantCulture) + " 元";
                }
            }
            else
            {
                status = 404;
                return Html("页面不存在");
            }
            DataRow customer = Service.CustomerBySign(sign);
            if (customer == null)
            {
                status = 403;
                return Html("签名无效，拒绝访问");
            }
            if (asked == null)
            {
                status = 400;
                return Html("金额无效");
            }
            status = 200;
            return Html(string.Format("客户：{0}（{1}）", customer["Name"], customer["LoginName"]), asked);
        }

        private static string Html(params string[] lines)
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>乐印冲印</title></head><body>");
            foreach (string line in lines)
            {
                html.Append("<p>").Append(SecurityElement.Escape(line)).Append("</p>");
            }
            return html.Append("</body></html>").ToString();
        }

        /// <summary>
        /// 静态文件：/update/... 与 /notice/... 取自程序目录下的同名文件夹，文件夹之外的一概不给。
        /// </summary>
        private static byte[] ReadFile(string path, out string type, out int status)
        {
            string relative = Uri.UnescapeDataString(path.Substring(1));
            // root is the first folder, such as update, plus a separator. A path that resolves
            // into a sibling such as update2, or out through .., therefore fails the prefix check.
            string root = Path.GetFullPath(Path.Combine(BaseDir, relative.Substring(0, relative.IndexOf('/')))) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(BaseDir, relative));
            if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
            {
                status = 404;
                type = "text/plain";
                return Encoding.UTF8.GetBytes("Not Found");
            }
            switch (Path.GetExtension(full).ToLowerInvariant())
            {
                case ".xml":
                    type = "text/xml";
                    break;
                case ".html":
                    type = "text/html";
                    break;
                case ".txt":
                    type = "text/plain";
                    break;
                default:
                    type = "application/octet-stream";
                    break;
            }
            status = 200;
            return File.ReadAllBytes(full);
        }
    }
}
