/*
 * Implements a dialog that lets the user pick a drawing file to compare with the current sheet,
 * choose image or vector comparison, set the sensitivity and image height, and calibrate origin,
 * rotation and scale. All choices are collected in one DrawingsComparisonParams object, which
 * ResetComparisonParams replaces whenever a new file is picked. Calibration steps run through
 * CalibrateDrawingForCompareFrm on that same object, with a backup restored on failure. The one
 * sensitivity slider serves both modes, so its position is converted to the image or vector
 * sensitivity when the mode changes or OK is pressed.
 */
using System;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;
using ILVSLib;
using HostServices;
using bririzoDrawings;
using bririzoLib;
using System.Collections.Generic;



namespace renleVio
{
    public partial class SelectDrawingToCompareFrm : ilFormDialog
    {
        /// <summary>
        /// Its file type drives IsImage and is compared against the type of any file picked in
        /// sbSelectFromFolder_Click.
        /// </summary>
        string m_CurrentDrawingName;

        /// <summary>
        /// Reuses the caller's form instance when one exists, so settings from earlier comparisons
        /// carry over. Only the current drawing name and what it allows are refreshed, and
        /// imageHeight is applied only when a new form is created.
        /// </summary>
        public static bool SelectDrawingToCompare(IProjectDomainExt proj, vdDocument sheetDoc, ref SelectDrawingToCompareFrm selectDrawingToCompareFrm, string currentDrawingName, int imageHeight)
        {
            if (selectDrawingToCompareFrm == null)
            {
                selectDrawingToCompareFrm = new SelectDrawingToCompareFrm(Guid.Empty, proj, sheetDoc, currentDrawingName);
                selectDrawingToCompareFrm.ImageHeight = imageHeight;
            }
            else
            {
                selectDrawingToCompareFrm.m_CurrentDrawingName = currentDrawingName;
                // The reused form follows the drawing: an image or PDF is compared as an image only.
                selectDrawingToCompareFrm.ceImageComparison.Enabled = !selectDrawingToCompareFrm.IsImage;
                if (selectDrawingToCompareFrm.IsImage) selectDrawingToCompareFrm.ceImageComparison.Checked = true;
            }

            // The dialog returns OK only through btnOk_Click, because btnOk's own DialogResult is
            // None in the designer.
            return selectDrawingToCompareFrm.ShowDialog() == System.Windows.Forms.DialogResult.OK;
        }

        public SelectDrawingToCompareFrm(Guid operationId, IProjectDomainExt proj, vdDocument sheetDoc, string currentDrawingName)
            : base(operationId)
        {
            InitializeComponent();
            base.PrepareControls(bmSelectDrawing);

            m_Proj = proj;
            m_CurrentDrawingName = currentDrawingName;
            m_SheetDoc = sheetDoc;
            // m_Proj and m_SheetDoc must be set first because ResetComparisonParams reads them,
            // and SetDrawingPath below writes into the params object this creates.
            ResetComparisonParams();

            tbcSensitivity.Value = -1;
            // An empty path counts as no drawing selected in IsDrawingSelected and btnOk_Click.
            SetDrawingPath("");

            if (IsImage)
            {
                ceImageComparison.Checked = true;
                ceImageComparison.Enabled = false;
            }
            else
            {
                ceImageComparison.Checked = false;
            }

            SetSensitivityControlValue();  // so that UI syncs to computing from ImageComparisonSensitivity ...
            SetImageHeightState();
        }

        private void AddButton(int unitType, string description)
        {
            // Every entry shares bbiScale_ItemClick, which reads Tag back: -1 runs on-drawing
            // calibration and any other value applies the entry's caption as a named scale.
            DevExpress.XtraBars.BarButtonItem bbm = new DevExpress.XtraBars.BarButtonItem(bmSelectDrawing, description);
            bbm.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiScale_ItemClick);
            bbm.Tag = unitType;
            bbiSetScale.AddItem(bbm);
        }

        /// <summary>
        /// Runs on every Shown event. The earlier items leave the bar manager and their links are
        /// cleared first so that reopening a reused form does not duplicate the scale entries.
        /// </summary>
        void FillBarManager()
        {
            for (int i = bbiSetScale.ItemLinks.Count - 1; i >= 0; i--) bmSelectDrawing.Items.Remove(bbiSetScale.ItemLinks[i].Item);
            bbiSetScale.ClearLinks();

            AddButton(-1, ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("SetScaleOnDrawing"));

            // Only the dictionary keys are used, as captions; bbiScale_ItemClick later turns the
            // caption into X and Y factors through GlobalScale.
            Dictionary<string, double> scale = bririzoLib.vdDocumentExt.DrawingPropsOfSheet(m_SheetDoc, m_Proj).GetDrawingScale(m_SheetDoc);
            foreach (KeyValuePair<string, double> it in scale) AddButton(0, it.Key);
        }

        int ImageHeight
        {
            set
            {
                // btnOk_Click overwrites ImageFixedHeight from seImageHeight, so the spin editor
                // holds the value that counts at OK.
                DrawingComparisonParameters.ImageFixedHeight = value;
                seImageHeight.Value = value;
            }
        }

        /// <summary>
        /// Image sensitivity runs inverted from 254 down to 1, and vector sensitivity runs from 0
        /// to 9, relative to the slider's Maximum.
        /// </summary>
        double m_MaxImageSensitivity = 254d;
        double m_MaxVectorSensitivity = 9d;
        bool IsImage
        {
            get
            {
                // A PDF counts as an image here, so it is always compared in image mode.
                return bririzoLibExt.GetFileType(m_CurrentDrawingName) == DrawingFilesTypes.flImage || bririzoLibExt.GetFileType(m_CurrentDrawingName) == DrawingFilesTypes.flPDF;
            }
        }
        void SetImageHeightState()
        {
            // The fixed height only matters for image comparison, so it can be edited only while
            // that mode is checked.
            lblFixedHeight.Enabled = ceImageComparison.Checked;
            seImageHeight.Enabled = ceImageComparison.Checked;
        }

        void ResetComparisonParams()
        {
            // A fresh object is made, so origin, rotation and scale from an earlier file are
            // dropped along with everything else.
            DrawingComparisonParameters = new DrawingsComparisonParams();
            DrawingComparisonParameters.PageNo = 1;
            DrawingComparisonParameters.DrawingProps.CopyFrom(bririzoLib.vdDocumentExt.DrawingPropsOfSheet(m_SheetDoc, m_Proj));
        }

        void StoreSensitivityValue(bool getVectorSensitivity)
        {
            int newVal = tbcSensitivity.Value;

            if (!getVectorSensitivity)
            {
                // With Maximum 10 and the slider at 4: 254 - Round(101.6) = 152. The slider at
                // Maximum gives 0, which is raised to 1 below. Math.Round rounds halves to even.
                DrawingComparisonParameters.ImageComparisonSensitivity = (int)(m_MaxImageSensitivity - Math.Round(m_MaxImageSensitivity * newVal / tbcSensitivity.Properties.Maximum, 0));
                if (DrawingComparisonParameters.ImageComparisonSensitivity == 0) DrawingComparisonParameters.ImageComparisonSensitivity = 1;
            }
            else
                DrawingComparisonParameters.VectorComparisonSensitivity = (int)Math.Round(m_MaxVectorSensitivity * newVal / tbcSensitivity.Properties.Maximum, 0);
        }

        void SetSensitivityControlValue()
        {
            if (ceImageComparison.Checked)
                tbcSensitivity.Value = (int)Math.Round(tbcSensitivity.Properties.Maximum * (m_MaxImageSensitivity - DrawingComparisonParameters.ImageComparisonSensitivity) / m_MaxImageSensitivity, 0);
            else
                tbcSensitivity.Value = (int)Math.Round(tbcSensitivity.Properties.Maximum * DrawingComparisonParameters.VectorComparisonSensitivity / m_MaxVectorSensitivity, 0);
        }
        public DrawingsComparisonParams DrawingComparisonParameters { get; set; }


        private void sbSelectFromFolder_Click(object sender, EventArgs e)
        {
            string docPath = "";
            // GetDocName returning an empty string ends the click with nothing changed.
            if ((docPath = bririzoLibExt.GetDocName("", true, this, false)) == "") return;

            if (bririzoLibExt.GetFileType(m_CurrentDrawingName) != bririzoLibExt.GetFileType(docPath))
                ilLIB.MessageException(string.Format(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("SelectedFileTypeDiffersFromOriginal"), m_CurrentDrawingName, docPath));

            // Only a PDF offers a page choice; any other file uses page 1.
            int pageNo = bririzoLibExt.FileIsPDF(docPath) ? SelectPDFPageFrm.GetPDFPage(docPath) : 1;

            // A page number of 0 or less means no page was picked, so the previous path and its
            // calibration stay.
            if (pageNo <= 0) return;

            // Params are rebuilt from the sheet's drawing properties once the page is chosen, so
            // earlier calibration never carries over to a new file.
            ResetComparisonParams();
            DrawingComparisonParameters.PageNo = pageNo;


            SetDrawingPath(docPath);
        }

        void SetDrawingPath(string path)
        {
            teDrawingSelected.Text = path;
            DrawingComparisonParameters.DrawingPath = path;

            // The origin is reset because it was calibrated against the previous file.
            DrawingComparisonParameters.OriginX = 0;
            DrawingComparisonParameters.OriginY = 0;
        }
        private void btnOk_Click(object sender, EventArgs e)  // close comparison form
        {
            if (DrawingComparisonParameters.DrawingPath == "")
                ilLIB.MessageExceptionRsrc("DrawingNotSelected");

            // All three values are read from the controls here, so edits made while the dialog is
            // open reach the params only at OK.
            DrawingComparisonParameters.CompareImages = ceImageComparison.Checked;
            DrawingComparisonParameters.ImageFixedHeight = (int)seImageHeight.Value;
            // The slider still reflects the current mode, so it is stored as image or vector
            // sensitivity by the checkbox's present state.
            StoreSensitivityValue(!ceImageComparison.Checked);

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void ceImageComparison_CheckStateChanged(object sender, EventArgs e)
        {
            // The event fires after the state changes, so Checked true means the slider still
            // shows the vector value. It is saved for the mode being left before the slider is
            // reloaded for the new one.
            StoreSensitivityValue(ceImageComparison.Checked);
            SetSensitivityControlValue();
            SetImageHeightState();
        }
        bool m_SettingScale = false;
        vdDocument m_SheetDoc = null;
        IProjectDomainExt m_Proj = null;

        bool IsDrawingSelected()
        {
            if (DrawingComparisonParameters.DrawingPath == "")
            {
                ilLIB.MsgBoxRsrc("DrawingNotSelected", false);
                return false;
            }
            else
                return true;

        }

        bool DoAction(DrawingOps drngOp)
        {
            if (!IsDrawingSelected()) return false;

            bool opOk = false;

            // The calibration form receives the live params object, not a copy.
            using (CalibrateDrawingForCompareFrm calibrateForm = new CalibrateDrawingForCompareFrm(m_Proj, DrawingComparisonParameters))
            {
                DrawingsComparisonParams backupDrawingComparisonParams = new DrawingsComparisonParams();
                // A snapshot is kept so that a failed or cancelled operation leaves origin,
                // rotation and scale exactly as they were.
                backupDrawingComparisonParams.Copy(DrawingComparisonParameters);

                opOk = calibrateForm.PerformOp(drngOp);

                if (!opOk) DrawingComparisonParameters.Copy(backupDrawingComparisonParams);
            }
            return opOk;
        }

        private void bbiGetOrigin_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DoAction(DrawingOps.doGetOrigin);
        }

        private void bbiSetRotation_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DoAction(DrawingOps.doRotate);
        }

        private void bbiScale_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!IsDrawingSelected()) return;


            // The Tag of -1 is set by FillBarManager on the "SetScaleOnDrawing" entry.
            if (System.Convert.ToInt32(e.Item.Tag.ToString()) == -1)
                DoAction(DrawingOps.doSetScale);
            else
            {
                // The caption is a key from GetDrawingScale, and its factors are copied into
                // ScaleX and ScaleY so the params match ScaleSpec.
                DrawingComparisonParameters.DrawingProps.ScaleSpec = DrawingComparisonParameters.DrawingProps.GlobalScale(e.Item.Caption);
                DrawingComparisonParameters.ScaleX = DrawingComparisonParameters.DrawingProps.ScaleSpec.X;
                DrawingComparisonParameters.ScaleY = DrawingComparisonParameters.DrawingProps.ScaleSpec.Y;
            }
        }

        private void bbiSetScaleOnDrawing_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (m_SettingScale) return;
            // Closes the Calibrate drop-down before the calibration form opens.
            ddbCalibrate.HideDropDown();
            if (!IsDrawingSelected()) return;

            DoAction(DrawingOps.doSetScale);
        }

        private void SelectDrawingToCompareFrm_Shown(object sender, EventArgs e)
        {
            // Filled on Shown, not in the constructor, so a reused form rebuilds the scale list on
            // each showing.
            FillBarManager();
        }
    }


}
