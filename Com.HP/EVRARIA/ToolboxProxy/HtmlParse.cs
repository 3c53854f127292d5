/*
 * Loads a local HTML file with HtmlAgilityPack and fills two lists of strings that hold each value
 * once. Links gathers resource addresses from tag attributes, link hrefs, onclick handlers around
 * input elements and image sources written inside script text. References gathers anchor targets
 * that are not absolute http or https addresses. All the work runs in the constructor, which calls
 * the four collectors in a fixed order on the one loaded document. Each collector appends to the
 * shared lists only after a Contains check, so the first collector to find a value sets its
 * position.
 */
using System;
using System.Collections;
using Com.HP.App.HPTools.HPDebug;
using HtmlAgilityPack;

namespace Com.HP.EVRARIA.ToolboxProxy
{
    public class HtmlParse
    {
        /// <summary>
        /// GetReferences skips any href that contains either marker anywhere in its value.
        /// </summary>
        private const string HTTP = "http:";
        private const string HTTPS = "https:";
        private ArrayList _links;
        private ArrayList _references;
        /// <summary>
        /// Stays null when the file does not exist; the collectors run only after a successful
        /// load.
        /// </summary>
        private HtmlDocument _doc;
        /// <param name="filename"></param>
        public HtmlParse(string filename)
        {
            try
            {
                // The lists are created before the existence check, so the properties return empty
                // lists rather than null for a missing file.
                _links = null;
                _references = null;
                _links = new ArrayList();
                _references = new ArrayList();
                HtmlWeb web = new HtmlWeb();

                // With no such file nothing is parsed and both lists stay empty.
                if (System.IO.File.Exists(filename))
                {
                    _doc = web.Load(filename);
                    GetLinks();
                    GetReferences();
                    GetWindowOpenLinks();
                    GetJavascriptImages();
                }
            }
            catch (Exception e)
            {
                // An exception from loading or from any collector is logged with the file name and
                // swallowed, so the object keeps whatever was gathered before the failure.
                DebugOutput.WriteLine("Unknown Exception thrown while loading File : {0} :ERROR : {1} ",
                    (int)Levels.Outputs.EXCEPTION, new object[] { filename, e.Message });
            }
        }

        ~HtmlParse()
        {
        }
        public ArrayList Links
        {
            get
            {
                return _links;
            }
        }
        public ArrayList References
        {
            get
            {
                return _references;
            }
        }
        /// <summary>
        /// The XPath picks every element carrying any of the four attributes, and ParseLink then
        /// decides for each attribute whether it is kept.
        /// </summary>
        private void GetLinks()
        {
            // Select tags with 'background', 'lowsrc', 'src' or 'href' attributes
            HtmlNodeCollection nodes = _doc.DocumentNode.SelectNodes("//*[@background or @lowsrc or @src or @href]");

            if (nodes == null)
            {
                DebugOutput.WriteLine("No links found", (int)Levels.Outputs.WEBSERVICES);
                return;
            }
            DebugOutput.WriteLine("{0} links found", (int)Levels.Outputs.WEBSERVICES, new object[] { nodes.Count });

            // Iterate over all the nodes
            foreach (HtmlNode node in nodes)
            {
                // Test each link attribute in the node
                ParseLink(node, "background");
                // Anchor hrefs are turned away inside ParseLink; only link elements keep href
                // here, and anchors are handled by GetReferences.
                ParseLink(node, "href");
                ParseLink(node, "src");
                ParseLink(node, "lowsrc");
            }
        }

        private void GetReferences()
        {
            // Select anchors with 'href' attributes
            HtmlNodeCollection nodes = _doc.DocumentNode.SelectNodes("//a[@href]");

            if (nodes == null)
            {
                DebugOutput.WriteLine("No References found", (int)Levels.Outputs.WEBSERVICES);
                return;
            }
            DebugOutput.WriteLine("{0} References found", (int)Levels.Outputs.WEBSERVICES, new object[] { nodes.Count });

            // Iterate over all the nodes
            foreach (HtmlNode node in nodes)
            {
                // The XPath guarantees the href attribute exists on every selected anchor.
                string att = node.Attributes["href"].Value;

                if (att.Contains(HTTP) ||
                    att.Contains(HTTPS))
                    continue;
                else if (att.Contains("javascript"))
                {
                    // For "javascript:openPage('help.html')", "(" is at 19 and ")" at 31, so
                    // beginIndex is 20 and endIndex 30. Substring(20, 11) gives "'help.html'", and
                    // removing the quotes leaves "help.html".
                    int beginIndex = att.IndexOf("(");
                    beginIndex++;
                    int endIndex = att.IndexOf(")");
                    endIndex--;
                    // With no "(", beginIndex is 0, so the whole href is kept unchanged; "()"
                    // yields an empty string.
                    if (beginIndex > 0 && endIndex >= beginIndex - 1)
                    {
                        att = att.Substring(beginIndex, endIndex - beginIndex + 1);
                        if (att.Contains("'"))
                            att = att.Replace("'", "");
                    }
                }
                if (!_references.Contains(att))
                    _references.Add(att);
            }
        }

        /// <param name="node"></param>
        /// <param name="name"></param>
        private void ParseLink(HtmlNode node, string name)
        {
            // Test the node for this attribute
            HtmlAttribute att = node.Attributes[name];
            if (att == null)
                return;

            // An href is collected only from link elements.
            if (name == "href" && node.Name != "link")
                return;

            // Contains compares strings exactly, so values that differ only in case are both kept.
            if (!_links.Contains(att.Value))
                _links.Add(att.Value);
        }

        private void GetWindowOpenLinks()
        {
            // Selects elements that have an input child; the else branch then passes every child,
            // input or not, to ParseInput.
            HtmlNodeCollection nodes = _doc.DocumentNode.SelectNodes("//*[input]");

            if (nodes == null)
                return;

            foreach (HtmlNode node in nodes)
            {
                if (node.Name == "input")
                    ParseInput(node, "onclick");
                else
                {
                    foreach (HtmlNode n in node.ChildNodes)
                        ParseInput(n, "onclick");
                }
            }
        }

        private void ParseInput(HtmlNode node, string name)
        {
            // Test the node for this attribute
            HtmlAttribute att = node.Attributes[name];
            if (att == null)
                return;

            string link = att.Value;
            // Only onclick values that mention ".html" are used.
            if (link.Contains(".html"))
            {
                // The value is cut between the first and last single quote. With no quote at all,
                // the whole value is taken; with a single one, all that follows it.
                int startIndex = link.IndexOf("'") + 1;
                int endIndex = link.LastIndexOf("'");
                if (startIndex == -1)
                    startIndex = 0;
                if (endIndex < startIndex)
                    endIndex = link.Length;
                // For "window.open('page.html')", startIndex is 13 and endIndex 22, so count is 9
                // and the result is "page.html".
                int count = endIndex - startIndex;

                String referencedLink = link.Substring(startIndex, count);
                // An empty cut, such as from a value with two adjacent quotes, is not added.
                if (referencedLink.Length > 0 && !_links.Contains(referencedLink))
                    _links.Add(referencedLink);
            }
        }

        private void GetJavascriptImages()
        {
            HtmlNodeCollection nodes = _doc.DocumentNode.SelectNodes("//script | //SCRIPT");
            if (nodes == null)
            {
                DebugOutput.WriteLine("No JavascriptRefs found", (int)Levels.Outputs.WEBSERVICES);
                return;
            }
            DebugOutput.WriteLine("{0} JavascriptRefs found", (int)Levels.Outputs.WEBSERVICES, new object[] { nodes.Count });

            // Iterate over all the nodes
            foreach (HtmlNode node in nodes)
            {
                if (node.HasChildNodes)
                {
                    foreach (HtmlNode n in node.ChildNodes)
                    {
                        // Each child's raw text is searched for the exact, case-sensitive text
                        // "<img src=".
                        string s = n.InnerHtml;
                        string search = "<img src=";
                        while (s.Contains(search))
                        {
                            int pos1 = s.IndexOf(search);
                            pos1 += search.Length;
                            // Cutting s past each match moves the search forward, so the loop ends
                            // once no further match remains.
                            s = s.Substring(pos1);

                            string src = string.Empty;
                            // For a quoted source such as "<img src=\"a.gif\" ...", the text after
                            // the opening quotes up to the next quote, "a.gif", is taken.
                            if (s.StartsWith("\""))
                            {
                                // Starts with quotation
                                s = s.TrimStart("\"".ToCharArray());
                                int pos2 = s.IndexOf("\"");
                                if (pos2 != -1)
                                {
                                    src = s.Substring(0, pos2);
                                }
                            }
                            else
                            {
                                //  contains a space
                                int pos2 = s.IndexOf(" ");
                                if (pos2 != -1)
                                {
                                    src = s.Substring(0, pos2);
                                    if (src.Contains("\""))
                                        src = src.Replace("\"", "");
                                }
                            }
                            if (!_links.Contains(src))
                                _links.Add(src);
                        }
                    }
                }
            }
        }
    }
}
