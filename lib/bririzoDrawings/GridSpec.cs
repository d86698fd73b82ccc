using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using bririzoLib;

namespace bririzoDrawings
{
    /// <summary>
    /// A grid of lines over a region of a sheet, m_XStep apart along x and m_YStep along y, from
    /// the region's lower left corner. The lines go to the Mesh layer.
    /// </summary>
    public class GridSpec
    {
        public vdDocument m_Doc;
        public double m_XStep;
        public double m_YStep;
        public Box m_Region;

        public void BuildTheGrid(IProjectDomainExt proj)
        {
            if (m_Region == null || m_Region.IsEmpty || m_XStep <= 0 || m_YStep <= 0) return;
            vdLayer lr = m_Doc.Layers.FindName(SpecialLayers.Mesh.ToString());
            if (lr == null || lr.Deleted) lr = m_Doc.Layers.Add(SpecialLayers.Mesh.ToString());
            gPoint min = m_Region.Min, max = m_Region.Max;
            // A small tolerance keeps the last line when the region is a whole number of steps.
            for (int i = 0; min.x + i * m_XStep <= max.x + m_XStep * 1e-9; i++)
                AddLine(lr, new gPoint(min.x + i * m_XStep, min.y, 0), new gPoint(min.x + i * m_XStep, max.y, 0));
            for (int j = 0; min.y + j * m_YStep <= max.y + m_YStep * 1e-9; j++)
                AddLine(lr, new gPoint(min.x, min.y + j * m_YStep, 0), new gPoint(max.x, min.y + j * m_YStep, 0));
        }

        void AddLine(vdLayer lr, gPoint p1, gPoint p2)
        {
            vdLine line = new vdLine(m_Doc, p1, p2);
            line.setDocumentDefaults();
            line.Layer = lr;
            m_Doc.Model.Entities.AddItem(line);
        }
    }
}
