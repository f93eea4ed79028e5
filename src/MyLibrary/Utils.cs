/*
 * Streams an HTML string to the current HTTP response as an Excel download, discarding buffered
 * output first.
 */
using System.Text;
using System.Web;

namespace ClsUtils
{
    public class Utils
    {
        public void exportToExcel(string html, string fileName)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "application/vnd.ms-excel";
            response.ContentEncoding = Encoding.UTF8;
            response.AddHeader("Content-Disposition", "attachment; filename=" + fileName);
            response.Write(html);
            // Ending the response stops any later page output from being appended to the
            // downloaded file.
            response.End();
        }
    }
}
