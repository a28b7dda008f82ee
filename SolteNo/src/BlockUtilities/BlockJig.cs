/*
 * Inserts a block reference interactively, with its attributes following the block. CreateBlockJig
 * adds the reference to the current space inside one transaction. It prompts for each non-constant
 * attribute value and records each attribute's block-space position in AttInfo, keyed by the new
 * attribute id. Run then drags once for the insertion point and, if allowed, a second time for the
 * rotation. Sampler reads the cursor, and Update reapplies position and rotation and re-transforms
 * every attribute. Cancelling aborts the transaction, so nothing is added; success commits it.
 */
using System;
using System.Collections.Generic;
using SolteNo.Utilities;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SolteNo.BlockUtilities
{
    /// <summary>
    /// Holds an attribute definition's position and alignment point in block coordinates,
    /// untransformed, so each jig update can map them through the reference's current
    /// BlockTransform.
    /// </summary>
    internal class AttInfo
    {
        private Point3d _pos;
        private Point3d _aln;
        private bool _aligned;

        public AttInfo(Point3d pos, Point3d aln, bool aligned)
        {
            _pos = pos;
            _aln = aln;
            _aligned = aligned;
        }

        public Point3d Position
        {
            get { return _pos; }
            set { _pos = value; }
        }

        public Point3d Alignment
        {
            get { return _aln; }
            set { _aln = value; }
        }

        public bool IsAligned
        {
            get { return _aligned; }
            set { _aligned = value; }
        }
    }

    internal class BlockJig : EntityJig
    {
        private Point3d pos;
        /// <summary>
        /// Rotation in radians, measured counterclockwise from the X axis.
        /// </summary>
        private double rot;
        /// <summary>
        /// Keyed by attribute reference ids; Update indexes it directly, so every attribute on the
        /// reference needs an entry.
        /// </summary>
        private Dictionary<ObjectId, AttInfo> attInfo;
        /// <summary>
        /// Caller's transaction; it must stay open through Run because Update opens the attributes
        /// with it.
        /// </summary>
        private Transaction tr;
        /// <summary>
        /// Chooses which prompt Sampler shows; Run sets it before each drag.
        /// </summary>
        private bool isPickingRotation;
        private bool canPickRotation;

        public BlockJig(Transaction pTr, BlockReference pBr, Dictionary<ObjectId, AttInfo> pAttInfo, bool pCanPickRotation)
            : base(pBr)
        {
            pos = pBr.Position;
            attInfo = pAttInfo;
            tr = pTr;
            isPickingRotation = false;
            rot = 0;
            canPickRotation = pCanPickRotation;
        }

        /// <summary>
        /// Position and rotation are set first, because the attribute transforms below read
        /// BlockTransform, which depends on them.
        /// </summary>
        protected override bool Update()
        {
            BlockReference br = Entity as BlockReference;

            br.Position = pos;
            br.Rotation = rot;

            if (br.AttributeCollection.Count != 0)
            {
                foreach (ObjectId id in br.AttributeCollection)
                {
                    AttributeReference ar = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;

                    if (ar != null)
                    {
                        // Attributes are opened for read and then upgraded, because the
                        // transaction may already hold them.
                        ar.UpgradeOpen();

                        AttInfo info = attInfo[ar.ObjectId];

                        ar.Position = info.Position.TransformBy(br.BlockTransform);

                        if (info.IsAligned)
                        {
                            ar.AlignmentPoint = info.Alignment.TransformBy(br.BlockTransform);
                        }

                        if (ar.IsMTextAttribute)
                        {
                            ar.UpdateMTextAttribute();
                        }

                        // Attribute rotation is set to the block's absolute rotation, not added to
                        // it.
                        ar.Rotation = rot;
                    }
                }
            }

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            if (!isPickingRotation)
            {
                JigPromptPointOptions pointOptions = new JigPromptPointOptions("\nSelect insertion point:");
                pointOptions.BasePoint = new Point3d(0, 0, 0);
                // BasePoint is set but UseBasePoint is not, so this prompt draws no rubber band.
                pointOptions.UserInputControls = UserInputControls.NoZeroResponseAccepted;

                PromptPointResult pointResult = prompts.AcquirePoint(pointOptions);

                // Returning NoChange for an identical point skips a needless redraw.
                if (pos == pointResult.Value)
                {
                    return SamplerStatus.NoChange;
                }

                pos = pointResult.Value;
            }
            else
            {
                JigPromptPointOptions rotationOptions = new JigPromptPointOptions("\nSelect insertion rotation:");
                rotationOptions.BasePoint = pos;
                rotationOptions.UseBasePoint = true;
                rotationOptions.Cursor = CursorType.Crosshair;
                rotationOptions.UserInputControls = UserInputControls.NoZeroResponseAccepted;

                PromptPointResult rotationResult = prompts.AcquirePoint(rotationOptions);

                Vector3d rotationVector = pos.GetVectorTo(rotationResult.Value);
                // Measuring from the cursor vector to X about negative Z yields the usual
                // counterclockwise angle of the vector from X, from 0 to 2π; a cursor straight
                // above the base point gives π/2.
                double angle = rotationVector.GetAngleTo(Vector3d.XAxis, Vector3d.ZAxis.Negate());

                // Changes under 0.001 radians are treated as no movement.
                if (Math.Abs(rot - angle) < 0.001)
                {
                    return SamplerStatus.NoChange;
                }

                rot = angle;
            }

            return SamplerStatus.OK;
        }

        /// <summary>
        /// Returns the status of the last drag, so a cancelled rotation pick cancels the whole
        /// insertion.
        /// </summary>
        public PromptStatus Run()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            isPickingRotation = false;

            PromptResult result = ed.Drag(this);

            if (result.Status == PromptStatus.OK && canPickRotation)
            {
                isPickingRotation = true;
                result = ed.Drag(this);
            }

            return result.Status;
        }

        public static void CreateBlockJig(string blockName, bool jigRotation)
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;

                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                    // Returning here disposes the uncommitted transaction, so the drawing is left
                    // unchanged.
                    if (!bt.Has(blockName))
                    {
                        ed.WriteMessage("\nBlock \"" + blockName + "\" not found.");
                        return;
                    }

                    BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[blockName], OpenMode.ForRead);

                    BlockReference br = new BlockReference(new Point3d(), btr.ObjectId);

                    if (Units.IsDrawingMetric)
                    {
                        // In metric drawings the reference is scaled uniformly by 25.4.
                        br.ScaleFactors = new Scale3d(25.4);
                    }

                    space.AppendEntity(br);
                    tr.AddNewlyCreatedDBObject(br, true);

                    Dictionary<ObjectId, AttInfo> attInfo = new Dictionary<ObjectId, AttInfo>();

                    if (btr.HasAttributeDefinitions)
                    {
                        foreach (ObjectId id in btr)
                        {
                            AttributeDefinition ad = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;

                            // Constant attributes are skipped and stay in the definition.
                            if (ad != null && !ad.Constant)
                            {
                                AttributeReference ar = new AttributeReference();
                                ar.SetAttributeFromBlock(ad, br.BlockTransform);

                                ar.Position = ad.Position.TransformBy(br.BlockTransform);

                                // An alignment point is set only for justifications other than
                                // BaseLeft, and IsAligned records the same test for Update.
                                if (ad.Justify != AttachmentPoint.BaseLeft)
                                {
                                    ar.AlignmentPoint = ad.AlignmentPoint.TransformBy(br.BlockTransform);
                                }

                                if (ar.IsMTextAttribute)
                                {
                                    ar.UpdateMTextAttribute();
                                }

                                PromptStringOptions stringOptions = new PromptStringOptions("\n" + ad.Prompt);
                                PromptResult stringResult = doc.Editor.GetString(stringOptions);

                                ar.TextString = stringResult.StringResult;

                                ObjectId attId = br.AttributeCollection.AppendAttribute(ar);
                                tr.AddNewlyCreatedDBObject(ar, true);

                                // The definition's untransformed points are stored, so Update can
                                // apply each new BlockTransform.
                                attInfo.Add(attId, new AttInfo(ad.Position, ad.AlignmentPoint, ad.Justify != AttachmentPoint.BaseLeft));
                            }
                        }
                    }

                    BlockJig jig = new BlockJig(tr, br, attInfo, jigRotation);

                    if (jig.Run() != PromptStatus.OK)
                    {
                        // Aborting removes the reference and its attributes, which were added
                        // earlier in this transaction.
                        tr.Abort();
                        return;
                    }

                    tr.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // Errors are reported to the command line as their message only.
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
            }
        }
    }
}
