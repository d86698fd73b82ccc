// Stand-in for the VectorDraw CAD engine (not the maker's code): a copy of a figure, added for the
// program's layer duplication (bririzoLib.vdLayerExt.Duplicate).
using System;
using System.Xml;

namespace VectorDraw.Professional.vdPrimaries
{
    public partial class vdFigure
    {
        /// <summary>A copy of the figure in the same document (same type, data, layer, colour and
        /// extended properties), in no collection until it is added to one.</summary>
        public vdFigure Clone()
        {
            vdFigure c = (vdFigure)Activator.CreateInstance(GetType());
            c.SetDocument(Document);
            XmlElement e = new XmlDocument().CreateElement("Figure");
            WriteXml(e);
            c.ReadXml(e);
            c.m_Layer = m_Layer;
            c.m_PenColor = m_PenColor.Copy();
            foreach (string name in m_XPropOrder) c.SetXProp(name, m_XProps[name]);
            return c;
        }
    }
}
