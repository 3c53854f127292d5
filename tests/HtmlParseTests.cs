/*
 * Writes one page to a temporary file and checks what HtmlParse finds in it. It expects the
 * resources the page loads in a fixed order, and link targets where a javascript: call gives its
 * quoted page and an absolute http address is left out.
 */
using System.IO;
using System.Linq;
using Com.HP.EVRARIA.ToolboxProxy;
using Xunit;

namespace Tests
{
    public class HtmlParseTests
    {
        [Fact]
        public void FindsLinksAndRelativeReferences()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file,
                "<html><head><link href=\"style.css\" rel=\"stylesheet\">" +
                "<script>document.write('<img src=\"js.gif\" />');</script></head>" +
                "<body background=\"bg.gif\"><img src=\"a.gif\" lowsrc=\"low.gif\">" +
                "<a href=\"page.html\">p</a><a href=\"javascript:go('b.html')\">b</a><a href=\"http://host/c.html\">c</a>" +
                "<div><input type=\"button\" onclick=\"window.open('d.html')\"></div></body></html>");

            HtmlParse parser = new HtmlParse(file);

            Assert.Equal(new[] { "style.css", "bg.gif", "a.gif", "low.gif", "d.html", "js.gif" }, parser.Links.Cast<string>());
            Assert.Equal(new[] { "page.html", "b.html" }, parser.References.Cast<string>());
        }
    }
}
