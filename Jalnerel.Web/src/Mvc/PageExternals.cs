/*
 * Collects stylesheet and script paths on a dynamic view bag and renders them as link and script
 * tags. AddCSS and AddJS call InitViewBag to create the ExternStylesheets and ExternJS lists when
 * missing. They then append each path with a "?v" query holding CSSVersionReporter.Version,
 * skipping any already present, so first-added order is kept. GetCSS and GetJS return those lists
 * or an empty array, and RenderDefault writes every stylesheet before any script.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;

namespace Jalnerel.Web.Mvc
{
    public static class PageExternals
    {
        public static void AddCSS(dynamic viewBag, params string[] stylesheets)
        {
            // A null bag is traced, stops in an attached debugger, and returns with nothing added.
            if (viewBag == null)
            {
                Trace.WriteLine("Warning: Call to PageExternals.AddCSS() specifies Null for viewBag");
                Debugger.Break();
                return;
            }

            // A string bag is rejected the same way before any member access on it.
            if (viewBag is String)
            {
                Trace.WriteLine("Warning: Call to PageExternals.AddCSS() specifies String for viewBag");
                Debugger.Break();
                return;
            }

            // An empty list only warns; execution continues, so the lists are still initialized.
            if (stylesheets.Length == 0)
            {
                Trace.WriteLine("Warning: Call to PageExternals.AddCSS() does not specify any stylesheets.");
                Debugger.Break();
            }

            InitViewBag(viewBag);
            List<string> externStylesheets = viewBag.ExternStylesheets;

            foreach (var s in stylesheets)
            {
                // With version 3, "site.css" becomes "site.css?v3", and the duplicate check
                // compares that versioned string.
                var versioned = string.Format("{0}?v{1}", s, CSSVersionReporter.Version);
                if (!externStylesheets.Contains(versioned))
                {
                    externStylesheets.Add(versioned);
                }
            }
        }

        public static void InitViewBag(dynamic viewBag)
        {
            // Lists are created only when absent, so entries from earlier calls on the same bag
            // survive.
            if (viewBag.ExternStylesheets == null)
            {
                viewBag.ExternStylesheets = new List<string>();
            }
            if (viewBag.ExternJS == null)
            {
                viewBag.ExternJS = new List<string>();
            }
        }

        public static IEnumerable<string> GetCSS(dynamic viewBag)
        {
            if (viewBag.ExternStylesheets == null)
            {
                return new string[] { };
            }

            // The cast returns the view bag's own list, not a copy.
            return (IEnumerable<String>)viewBag.ExternStylesheets;
        }

        public static void AddJS(dynamic viewBag, params string[] jsFiles)
        {
            // There are no null or empty checks here, unlike AddCSS.
            InitViewBag(viewBag);
            List<string> existingJs = viewBag.ExternJS;

            foreach (var j in jsFiles)
            {
                // Scripts get the same version query as stylesheets.
                var versioned = string.Format("{0}?v{1}", j, CSSVersionReporter.Version);
                if (!existingJs.Contains(versioned))
                {
                    existingJs.Add(versioned);
                }
            }

        }

        public static IEnumerable<string> GetJS(dynamic viewBag)
        {
            if (viewBag.ExternJS == null)
            {
                return new string[] { };
            }

            return (IEnumerable<String>)viewBag.ExternJS;
        }

        public static IHtmlString RenderDefault(dynamic viewBag)
        {
            IEnumerable<String> css = PageExternals.GetCSS(viewBag);
            IEnumerable<String> js = PageExternals.GetJS(viewBag);

            var sb = new System.Text.StringBuilder();

            foreach (var stylesheet in css)
            {
                sb.AppendLine(string.Format("<link rel=\"stylesheet\" href=\"{0}\" />", stylesheet));
            }

            foreach (var javascript in js)
            {
                sb.AppendLine(string.Format("<script src=\"{0}\"></script>", javascript));
            }


            // HtmlString makes Razor write this markup as is, so the paths go into the attributes
            // without HTML encoding.
            return new HtmlString(sb.ToString());
        }
    }
}
