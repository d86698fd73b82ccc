// Stand-in for the VectorDraw CAD engine (not the maker's code): the stand-in's own plain XML form of a
// document (layers, blocks, figures, extended properties, view) and the printer device, which writes a
// page listing of the document to a text file. Written from the calls the program makes.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Serialize
{
    /// <summary>Reads and writes documents as XML:
    /// &lt;vdDocument ActiveLayer&gt; Palette, View, XProps, Layers/Layer, Blocks/Block/Entities,
    /// Model/Entities; each figure is a &lt;Figure Type Base Id Layer PenColor&gt; with its data.</summary>
    public static partial class vdXmlSerializer
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        #region values
        internal static void SetPoint(XmlElement e, string name, gPoint p) { e.SetAttribute(name, (p ?? new gPoint()).ToString()); }
        internal static gPoint GetPoint(XmlElement e, string name) { return gPoint.TryParse(e.GetAttribute(name)) ?? new gPoint(); }
        internal static void SetDouble(XmlElement e, string name, double v) { e.SetAttribute(name, v.ToString("R", Inv)); }
        internal static double GetDouble(XmlElement e, string name)
        {
            double v;
            return double.TryParse(e.GetAttribute(name), NumberStyles.Float, Inv, out v) ? v : 0;
        }

        internal static string ColorText(vdColor c)
        {
            return c == null || c.ByLayer ? "ByLayer" : c.SystemColor.ToArgb().ToString("X8", Inv);
        }

        internal static vdColor ParseColor(string s)
        {
            if (string.IsNullOrEmpty(s) || s == "ByLayer") return new vdColor();
            return new vdColor(System.Drawing.Color.FromArgb(int.Parse(s, NumberStyles.HexNumber, Inv)));
        }

        static void WriteXProps(XmlElement parent, vdPrimary p)
        {
            if (p.m_XPropOrder.Count == 0) return;
            XmlElement xs = parent.OwnerDocument.CreateElement("XProps");
            foreach (string name in p.m_XPropOrder)
            {
                object v = p.m_XProps[name];
                XmlElement x = parent.OwnerDocument.CreateElement("XProp");
                x.SetAttribute("Name", name);
                x.SetAttribute("Type", v == null ? "" : v.GetType().FullName);
                x.SetAttribute("Value", v == null ? "" : Convert.ToString(v, Inv));
                xs.AppendChild(x);
            }
            parent.AppendChild(xs);
        }

        static void ReadXProps(XmlElement parent, vdPrimary p)
        {
            foreach (XmlElement x in parent.SelectNodes("XProps/XProp"))
            {
                string type = x.GetAttribute("Type"), val = x.GetAttribute("Value");
                object v;
                if (type == "") v = null;
                else if (type == typeof(Guid).FullName) v = new Guid(val);
                else
                {
                    Type t = Type.GetType(type);
                    v = t != null && typeof(IConvertible).IsAssignableFrom(t) ? Convert.ChangeType(val, t, Inv) : val;
                }
                p.SetXProp(x.GetAttribute("Name"), v);
            }
        }
        #endregion

        #region write
        internal static string Write(vdDocument doc)
        {
            XmlDocument x = new XmlDocument();
            XmlElement root = x.CreateElement("vdDocument");
            x.AppendChild(root);
            root.SetAttribute("Version", "1");
            root.SetAttribute("ActiveLayer", doc.ActiveLayer != null ? doc.ActiveLayer.Name : "0");

            XmlElement pal = x.CreateElement("Palette");
            pal.SetAttribute("Background", doc.Palette.Background.ToArgb().ToString("X8", Inv));
            root.AppendChild(pal);

            XmlElement view = x.CreateElement("View");
            SetPoint(view, "Center", doc.ViewCenter);
            SetDouble(view, "Size", doc.ViewSize);
            root.AppendChild(view);

            WriteXProps(root, doc);

            XmlElement layers = x.CreateElement("Layers");
            foreach (vdLayer lr in doc.Layers)
            {
                if (lr.Deleted) continue;
                XmlElement le = x.CreateElement("Layer");
                le.SetAttribute("Id", lr.Id.ToString(Inv));
                le.SetAttribute("Name", lr.Name);
                le.SetAttribute("Frozen", lr.Frozen ? "1" : "0");
                le.SetAttribute("Lock", lr.Lock ? "1" : "0");
                le.SetAttribute("PenColor", ColorText(lr.PenColor));
                WriteXProps(le, lr);
                layers.AppendChild(le);
            }
            root.AppendChild(layers);

            XmlElement blocks = x.CreateElement("Blocks");
            foreach (vdBlock b in doc.Blocks)
            {
                if (b.Deleted) continue;
                XmlElement be = x.CreateElement("Block");
                be.SetAttribute("Id", b.Id.ToString(Inv));
                be.SetAttribute("Name", b.Name);
                SetPoint(be, "Origin", b.Origin);
                WriteXProps(be, b);
                be.AppendChild(WriteEntities(x, b.Entities));
                blocks.AppendChild(be);
            }
            root.AppendChild(blocks);

            XmlElement model = x.CreateElement("Model");
            model.AppendChild(WriteEntities(x, doc.Model.Entities));
            root.AppendChild(model);

            using (StringWriter sw = new StringWriter(Inv))
            {
                using (XmlTextWriter w = new XmlTextWriter(sw) { Formatting = Formatting.Indented })
                    x.WriteTo(w);
                return sw.ToString();
            }
        }

        static XmlElement WriteEntities(XmlDocument x, vdEntities ents)
        {
            XmlElement es = x.CreateElement("Entities");
            foreach (vdFigure f in ents)
            {
                if (f.Deleted) continue;
                XmlElement fe = x.CreateElement("Figure");
                Type t = f.GetType();
                Type b = t;
                while (b.Assembly != typeof(vdFigure).Assembly) b = b.BaseType;
                fe.SetAttribute("Type", t.FullName);
                fe.SetAttribute("Base", b.FullName);
                fe.SetAttribute("Id", f.Id.ToString(Inv));
                fe.SetAttribute("Layer", f.Layer != null ? f.Layer.Name : "");
                fe.SetAttribute("PenColor", ColorText(f.PenColor));
                f.WriteXml(fe);
                WriteXProps(fe, f);
                es.AppendChild(fe);
            }
            return es;
        }
        #endregion

        #region read
        internal static void Read(vdDocument doc, string xml)
        {
            XmlDocument x = new XmlDocument();
            x.LoadXml(xml);
            XmlElement root = x.DocumentElement;
            if (root == null || root.Name != "vdDocument") throw new FormatException("Not a VectorDraw stand-in document");

            doc.ClearContent();

            XmlElement pal = root.SelectSingleNode("Palette") as XmlElement;
            if (pal != null) doc.Palette.Background = System.Drawing.Color.FromArgb(int.Parse(pal.GetAttribute("Background"), NumberStyles.HexNumber, Inv));

            XmlElement view = root.SelectSingleNode("View") as XmlElement;
            if (view != null) doc.SetViewSilently(GetPoint(view, "Center"), GetDouble(view, "Size"));

            ReadXProps(root, doc);

            foreach (XmlElement le in root.SelectNodes("Layers/Layer"))
            {
                string name = le.GetAttribute("Name");
                vdLayer lr = doc.Layers.FindName(name) ?? doc.Layers.Add(name);
                SetId(doc, lr, le);
                lr.Frozen = le.GetAttribute("Frozen") == "1";
                lr.Lock = le.GetAttribute("Lock") == "1";
                lr.PenColor = ParseColor(le.GetAttribute("PenColor"));
                ReadXProps(le, lr);
            }
            doc.SetActiveLayerSilently(doc.Layers.FindName(root.GetAttribute("ActiveLayer")));

            XmlNodeList blockNodes = root.SelectNodes("Blocks/Block");
            foreach (XmlElement be in blockNodes)
            {
                vdBlock b = doc.Blocks.Add(be.GetAttribute("Name"));
                SetId(doc, b, be);
                b.Origin = GetPoint(be, "Origin");
                ReadXProps(be, b);
            }

            int total = root.SelectNodes("//Figure").Count, done = 0;
            foreach (XmlElement be in blockNodes)
                ReadEntities(doc, doc.Blocks.FindName(be.GetAttribute("Name")).Entities, be, total, ref done);
            XmlElement model = root.SelectSingleNode("Model") as XmlElement;
            if (model != null) ReadEntities(doc, doc.Model.Entities, model, total, ref done);
        }

        static void SetId(vdDocument doc, vdPrimary p, XmlElement e)
        {
            int id;
            if (int.TryParse(e.GetAttribute("Id"), NumberStyles.Integer, Inv, out id) && id > 0) { p.Id = id; doc.SeenId(id); }
        }

        static void ReadEntities(vdDocument doc, vdEntities ents, XmlElement parent, int total, ref int done)
        {
            foreach (XmlElement fe in parent.SelectNodes("Entities/Figure"))
            {
                vdFigure f = CreateFigure(doc, fe.GetAttribute("Type"), fe.GetAttribute("Base"));
                f.SetDocument(doc);
                SetId(doc, f, fe);
                f.Layer = doc.Layers.FindName(fe.GetAttribute("Layer")) ?? doc.Layers[0];
                f.PenColor = ParseColor(fe.GetAttribute("PenColor"));
                f.ReadXml(fe);
                ReadXProps(fe, f);
                if (f.Id == 0) f.Id = doc.NextId();
                ents.AddReference(f);
                done++;
                doc.RaiseProgress(total == 0 ? 100 : done * 100L / total, "Loading");
            }
        }

        /// <summary>The figure of the stored type; a type that cannot be made here falls back to the
        /// stand-in type it derives from.</summary>
        static vdFigure CreateFigure(vdDocument doc, string typeName, string baseName)
        {
            Type t = FindType(typeName);
            if (t != null && typeof(vdFigure).IsAssignableFrom(t))
            {
                if (t.GetConstructor(Type.EmptyTypes) != null) return (vdFigure)Activator.CreateInstance(t);
                if (t.GetConstructor(new[] { typeof(vdDocument) }) != null) return (vdFigure)Activator.CreateInstance(t, doc);
            }
            Type b = typeof(vdFigure).Assembly.GetType(baseName) ?? typeof(vdFigure);
            return (vdFigure)Activator.CreateInstance(b);
        }

        static Type FindType(string name)
        {
            Type t = typeof(vdFigure).Assembly.GetType(name);
            if (t != null) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(name);
                if (t != null) return t;
            }
            return null;
        }
        #endregion
    }

    /// <summary>The stand-in printer.</summary>
    public static partial class vdPageListing
    {
        static int s_Count;

        /// <summary>Writes the page listing of the document to a new text file in VD_PRINT_DIR (default:
        /// the temp folder) and returns its path.</summary>
        internal static string Print(vdDocument doc)
        {
            string dir = Environment.GetEnvironmentVariable("VD_PRINT_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.GetTempPath();
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, string.Format(Inv, "vdprint_{0:yyyyMMdd_HHmmss_fff}_{1}.txt", DateTime.Now, ++s_Count));

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Page listing");
            sb.AppendLine("Document: " + (string.IsNullOrEmpty(doc.FileName) ? "(untitled)" : doc.FileName));
            sb.AppendLine(string.Format(Inv, "View: {0}, {1}, center {2}, size {3:R}", doc.CommandAction.ViewName, doc.CommandAction.RenderMode, doc.ViewCenter, doc.ViewSize));
            var shownBlocks = doc.Model.Entities.OfType<VectorDraw.Professional.vdFigures.vdInsert>()
                .Where(i => i.IsVisible && i.Block != null).Select(i => i.Block).Distinct().ToList();
            foreach (vdLayer lr in doc.Layers)
            {
                if (lr.Deleted) continue;
                sb.AppendLine(string.Format("Layer {0}{1}{2} color {3}", lr.Name, lr.Frozen ? " (frozen, not printed)" : "", lr.Lock ? " (locked)" : "", lr.PenColor));
                if (lr.Frozen) continue;
                foreach (vdFigure f in doc.Model.Entities.Where(f => f.Layer == lr && !f.Deleted))
                    sb.AppendLine(string.Format(Inv, "  #{0} {1} color {2}", f.Id, f, f.PenColor));
                foreach (vdBlock b in shownBlocks)
                    foreach (vdFigure f in b.Entities.Where(f => f.Layer == lr && !f.Deleted))
                        sb.AppendLine(string.Format(Inv, "  #{0} {1} color {2} (in block '{3}')", f.Id, f, f.PenColor, b.Name));
            }
            File.WriteAllText(file, sb.ToString());
            return file;
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    }
}
