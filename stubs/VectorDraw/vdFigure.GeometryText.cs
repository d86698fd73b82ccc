// Stand-in for the VectorDraw CAD engine (not the maker's code): a figure's geometry taken as text
// and put back, which the program's undo of move, rotate and mirror needs.
using System.Xml;

namespace VectorDraw.Professional.vdPrimaries
{
    public partial class vdFigure
    {
        /// <summary>The figure's geometry (its own data, in the stand-in's XML form).</summary>
        public string GeometryText()
        {
            XmlDocument x = new XmlDocument();
            XmlElement e = x.CreateElement("Figure");
            x.AppendChild(e);
            WriteXml(e);
            return e.OuterXml;
        }

        /// <summary>Puts back geometry taken with GeometryText (no modify events).</summary>
        public void SetGeometryText(string text)
        {
            XmlDocument x = new XmlDocument();
            x.LoadXml(text);
            ReadXml(x.DocumentElement);
            Update();
        }
    }
}
