/*
 * Has the measurement behind each live, unfrozen measurement layer build its 3D objects, then
 * deletes the polylines those measurements collected and clears erased items. Layer 0 is unfrozen
 * and made active first, and each layer is frozen before its measurement runs.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using bririzoLib;
namespace renleVio
{
	public class ConvertTo3D
	{
		IProjectDomainExt m_Proj = null;
		public ConvertTo3D(IProjectDomainExt proj) { m_Proj = proj; }
		public static double ImageDrawingZ = -0.01;

		public void Prepare3dObjects(VectorDraw.Professional.vdObjects.vdDocument doc)
		{
			// The saved cursor is restored in the finally block even if a measurement throws.
			Cursor cur = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Layers are gathered before any is frozen, so the freezing below cannot change
				// which layers qualify.
				List<VectorDraw.Professional.vdPrimaries.vdLayer> layers = new List<VectorDraw.Professional.vdPrimaries.vdLayer>();
				foreach (VectorDraw.Professional.vdPrimaries.vdLayer layer in doc.Layers)
					if (!layer.Deleted && !layer.IsFrozen() && layer.IsMeasurementLayer())
						layers.Add(layer);

				doc.Layer0().SetFrozen(false, false, false);
				doc.ActiveLayer = doc.Layer0();
				// One list is shared by every measurement, and deletion waits until all have run.
				List<vdPolyline> polysToHide = new List<vdPolyline>();
				foreach (VectorDraw.Professional.vdPrimaries.vdLayer layer in layers)
				{
					layer.SetFrozen(true, false, false);

					IMsrmntBase ms = bririzoMsrmntsBase.MsrmntBase.GetMeasurement(m_Proj, layer, m_Proj.OperationId);

					ms.Prepare3dObjects(layer, polysToHide);
				}
				foreach (VectorDraw.Professional.vdFigures.vdPolyline poly in polysToHide)
					poly.Deleted = true;

				doc.ClearEraseItems();
			}
			finally { Cursor.Current = cur; }

		}
	}
}
