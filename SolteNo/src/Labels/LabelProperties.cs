/*
 * Fills in a SyncLabel's display settings for a part, choosing them by the label's LabelName.
 * Every branch first lets LabelUtilities.SetLabelText set the text from the part and entity. It
 * then replaces TextLayerId with the text layer that LayerUtilities.GetCreateLabelLayerID finds or
 * creates for it, so TextLayerId must hold a valid layer ID on entry.
 */
using Autodesk.AutoCAD.DatabaseServices;
using SolteNo.CoreClasses;
using SolteNo.CoreInterfaces;
using SolteNo.Enumerations;
using SolteNo.Layers;
using SolteNo.StructureKit.Parts;

namespace SolteNo.Labels
{
    public static class LabelProperties
    {
        public static void SetupLabel(Part3d part, Entity ent, SyncLabel label)
        {
            // Matching is exact and case-sensitive, so a name such as "tag" in lower case falls to
            // the default branch, which gives the same settings as TAG.
            switch (label.LabelName)
            {
                // Only NUMBER sets a hexagonal container and the Number label type.
                case "NUMBER":
                    LabelUtilities.SetLabelText(part, ent, label);
                    label.ContainerType = NumberShape.Hex;
                    // The incoming TextLayerId is treated as the base layer. For a base layer
                    // "S-BEAM" the result is "S-BEAMtext" if that exists, else "S-BEAM-text",
                    // which is created if missing.
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LabelType = LabelTypeEnum.Number;
                    break;

                // TAG leaves LabelType as it was on entry and only sets an arrow leader with no
                // container.
                case "TAG":
                    LabelUtilities.SetLabelText(part, ent, label);
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LeaderEnd = LeaderEndType.Arrow;
                    label.ContainerType = NumberShape.NotApplicable;
                    break;
                // Pad and opening tags put a dot at the leader end, while beam and joist tags
                // below use an arrow.
                case "EQUIPMENTPAD_TAG":
                    LabelUtilities.SetLabelText(part, ent, label);
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LabelType = LabelTypeEnum.BaseTextLeader;
                    label.LeaderEnd = LeaderEndType.Dot;
                    break;
                case "OPENING_TAG":
                    LabelUtilities.SetLabelText(part, ent, label);
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LabelType = LabelTypeEnum.BaseTextLeader;
                    label.LeaderEnd = LeaderEndType.Dot;
                    break;
                case "IBEAM_TAG":
                    LabelUtilities.SetLabelText(part, ent, label);
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LabelType = LabelTypeEnum.BaseTextLeader;
                    label.LeaderEnd = LeaderEndType.Arrow;
                    break;
                case "JOIST_TAG":
                    LabelUtilities.SetLabelText(part, ent, label);
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LabelType = LabelTypeEnum.BaseTextLeader;
                    label.LeaderEnd = LeaderEndType.Arrow;
                    break;
                // WIDTH and DEPTH turn the leader off and leave LeaderEnd and ContainerType as
                // they were on entry.
                case "WIDTH":
                    LabelUtilities.SetLabelText(part, ent, label);
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LabelType = LabelTypeEnum.BaseTextLeader;
                    label.LeaderOn = false;
                    break;
                case "DEPTH":
                    LabelUtilities.SetLabelText(part, ent, label);
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LabelType = LabelTypeEnum.BaseTextLeader;
                    label.LeaderOn = false;
                    break;
                default:

                    LabelUtilities.SetLabelText(part, ent, label);
                    label.TextLayerId = LayerUtilities.GetCreateLabelLayerID(label.TextLayerId);
                    label.LeaderEnd = LeaderEndType.Arrow;
                    label.ContainerType = NumberShape.NotApplicable;
                    break;
            }
        }
    }
}
