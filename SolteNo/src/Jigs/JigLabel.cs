/*
 * Lets the user drag a SyncLabel into place. StartJig loops on Editor.Drag, and during each drag
 * AutoCAD calls Sampler and ViewportDraw. Sampler stores the cursor point in basePt. ViewportDraw
 * sets the label's annotation scale, projects basePt onto the label plane, moves either the text
 * or the leader end there and then draws the label. ViewportDraw also records viewDir, which
 * StartJig reuses to project the accepted point into PickedPt.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using SolteNo.CoreClasses;
using SolteNo.Utilities;
using SolteNo.Enumerations;


namespace SolteNo.Jigs
{
	public class JigLabel: DrawJig
	{
		//Private Fields
		#region Private Fields
		private Point3d basePt = new Point3d(0, 0, 0);
		private Point2d basePt2d = new Point2d(0, 0);
		private Vector3d viewDir;
		private Point2d currentPt;
		/// <summary>
		/// The label's leader point at construction; while the text is being dragged, each redraw
		/// puts the leader back here.
		/// </summary>
		private Point2d leaderPt;
		private SyncLabel label;
		private string promptMessage;
		private JigPromptPointOptions jigOptions;
		/// <summary>
		/// Result of StartJig in label-plane coordinates; set to (0,0) when input ends with None or
		/// Other, and left as it was on Cancel.
		/// </summary>
		public Point2d PickedPt;
		#endregion


		//Constructors
		#region Constructors
		public JigLabel(SyncLabel lbl, string message, Point2d currentPoint)
		{
			promptMessage = message;
			currentPt = currentPoint;
			label = lbl;
			leaderPt = label.LeaderPoint;
			// Turns grid snap off so the cursor moves freely while dragging.
			Application.SetSystemVariable("SNAPMODE", 0);
		}
		#endregion


		//Methods
		#region Methods
		public PromptStatus StartJig()
		{
			if (jigOptions == null)
			{
				jigOptions = new JigPromptPointOptions();
				jigOptions.Message = '\n' + promptMessage;
				jigOptions.UseBasePoint = false;
				jigOptions.Cursor = CursorType.Invisible;
				jigOptions.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
			}

			PromptPointResult res;
			// Drag is repeated for any status other than None, Other, OK and Cancel, because those
			// four are the only ones that end the loop.
			do
			{
				res = Application.DocumentManager.MdiActiveDocument.Editor.Drag(this) as PromptPointResult;
				switch (res.Status)
				{
					case PromptStatus.None:
						PickedPt = new Point2d(0, 0);
						return res.Status;

					case PromptStatus.Other:
						PickedPt = new Point2d(0, 0);
						return res.Status;
				}

				if (res.Status == PromptStatus.OK)
				{
					// This is the same projection ViewportDraw uses for the preview, so the picked
					// point matches what was shown.
					PickedPt = res.Value.Project(label.LabelPlane, viewDir).Convert2d(label.LabelPlane);
					return res.Status;
				}
			} while (res.Status != PromptStatus.Cancel);
			return PromptStatus.Cancel;
		}


		protected override SamplerStatus Sampler(JigPrompts prompts)
		{
			PromptPointResult res = prompts.AcquirePoint(jigOptions);
			// Returning NoChange when the cursor hasn't moved skips a redraw.
			if (res.Value == basePt)
			{
				return SamplerStatus.NoChange;
			}
			else
			{
				basePt = res.Value;
				return SamplerStatus.OK;
			}
		}


		protected override bool WorldDraw(WorldDraw draw)
		{
			// Returning false makes AutoCAD call ViewportDraw for each viewport.
			return false;
		}


		protected override void ViewportDraw(ViewportDraw draw)
		{
			//Caculate the anno scale for this datum
			using (OpenCloseTransaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartOpenCloseTransaction())
			{
				// Uses the viewport's annotation scale, or the drawing's current one when there is
				// no viewport id or the viewport can't be opened.
				if (!draw.ViewportObjectId.IsNull)
				{
					try
					{
						Autodesk.AutoCAD.DatabaseServices.Viewport vp = (Autodesk.AutoCAD.DatabaseServices.Viewport)tr.GetObject(draw.ViewportObjectId, OpenMode.ForRead);
						label.AnnoScale = vp.AnnotationScale;
					}
					catch
					{
						label.AnnoScale = Application.DocumentManager.MdiActiveDocument.Database.Cannoscale;
					}
				}
				else
				{
					label.AnnoScale = Application.DocumentManager.MdiActiveDocument.Database.Cannoscale;
				}

				tr.Commit();
			}

			viewDir = draw.Viewport.ViewDirection;

			//Translate the basePt to the local coordinant system
			basePt2d = basePt.Project(label.LabelPlane, draw.Viewport.ViewDirection).Convert2d(label.LabelPlane);

			//See if we already have dragged the pont
			label.TextOn = true;
			// A (0,0) current point means the text is being placed, so the text follows the cursor
			// and the leader stays put. Otherwise the text stays fixed at currentPt and is
			// switched off, while the leader end follows the cursor.
			if (currentPt == new Point2d(0, 0))
			{
				label.TextPoint = basePt2d;
				label.LeaderPoint = leaderPt;
			}
			else
			{
				label.TextOn = false;
				label.LeaderOn = true;
				label.TextPoint = currentPt;
				label.LeaderPoint = basePt2d;
			}

			switch (label.LabelType)
			{
				case LabelTypeEnum.BaseTextLeader:
				{
					label.DrawBaseLabelLeader(draw, false, null, null);
					break;
				}

				case LabelTypeEnum.ElevationDual:
				{
					label.DrawDualElevation(draw, SolteNo.Utilities.UserData.GetString("ElevTopPrefix", "T"), SolteNo.Utilities.UserData.GetString("ElevBottomPrefix", "B"), false, null, null);
					break;
				}

				// Nothing is drawn for single elevation labels.
				case LabelTypeEnum.ElevationSingle:
				{
					break;
				}

				case LabelTypeEnum.FD:
				{
					label.DrawFDLabel(draw, true, false, null, null);
					break;
				}

				case LabelTypeEnum.Number:
				{
					label.DrawBaseLabelLeader(draw, false, null, null);
					break;
				}
			}
		}
		#endregion
	}
}
