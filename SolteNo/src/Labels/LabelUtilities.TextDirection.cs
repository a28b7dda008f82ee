/*
 * Works out the in-plane direction that label text should run along for a given auto-rotate mode,
 * and looks up a face plane of a 3D part by view name. DetermineTextDirection starts from the
 * label plane's local Y axis and either rotates it, reuses or turns the connector direction, or
 * rotates by a quadrant angle taken from GetViewQuad. GetLabelPlane maps a view name to one of a
 * Part3d's six face planes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Enumerations;
using System;
using SolteNo.CoreInterfaces;
using SolteNo.StructureKit.Parts;

namespace SolteNo.Labels{
    public static partial class LabelUtilities{
        public static Vector3d DetermineTextDirection(Vector3d AdjustedCameraUp, Plane LabelPlane, AutoRotateType RotateType,
           double ManualRotation, Vector3d ConnDirection){
            Vector3d TextDirection;
            Vector3d PlaneNormal = LabelPlane.Normal;
            Vector3d PlaneUp = new Vector3d(LabelPlane, new Vector2d(0, 1));
            // Projecting along the plane normal drops the camera-up component that points out of
            // the label plane.
            Vector3d AdjViewUp = AdjustedCameraUp.ProjectTo(LabelPlane.Normal, LabelPlane.Normal);
            string ViewQuad = GetViewQuad(AdjustedCameraUp, LabelPlane);

            switch (RotateType){
                case AutoRotateType.Manual:
                    TextDirection = PlaneUp.RotateBy(ManualRotation, LabelPlane.Normal);
                    break;
                case AutoRotateType.ConnectorWidth:
                    double ConnAngle = ConnDirection.GetAngleTo(AdjustedCameraUp, PlaneNormal);
                    // Angles are rounded to three decimals so values near a boundary compare
                    // stably. If the connector is within a quarter turn of camera up (for example,
                    // pointing straight up gives 0), the text is turned −90° from it, otherwise
                    // +90°, so it always runs across the connector.
                    if (Math.Round(ConnAngle, 3) < Math.Round(Math.PI / 2, 3) || Math.Round(ConnAngle, 3) >= Math.Round(Math.PI * 1.5, 3))
                        TextDirection = ConnDirection.RotateBy(-Math.PI / 2, LabelPlane.Normal);
                    else
                        TextDirection = ConnDirection.RotateBy(Math.PI / 2, LabelPlane.Normal);
                    break;
                case AutoRotateType.ConnectorLength:
                    double LengthAngle = ConnDirection.GetAngleTo(AdjustedCameraUp, PlaneNormal);

                    // A connector in the first half-turn from camera up keeps its direction,
                    // otherwise it is reversed; an angle that rounds to 2π is treated like 0.
                    if (Math.Round(LengthAngle, 3) < Math.Round(Math.PI, 3) || Math.Round(LengthAngle, 3) == Math.Round(Math.PI * 2, 3))
                        TextDirection = ConnDirection;
                    else
                        TextDirection = ConnDirection.Negate();
                    break;
                case AutoRotateType.FollowZero:
                case AutoRotateType.FollowView:
                    // A normal with almost no Z component means a vertical plane, so the text
                    // follows world Z turned a quarter turn and ignores the camera.
                    if (Math.Abs(PlaneNormal.Z) < .001)
                        TextDirection = Vector3d.ZAxis.RotateBy(-Math.PI / 2, LabelPlane.Normal);
                    else{
                        double Angle = PlaneUp.GetAngleTo(AdjViewUp, PlaneNormal);
                        // For example, if camera up is a quarter turn from plane up, the rotation
                        // is 0 and the text runs along plane up.
                        TextDirection = PlaneUp.RotateBy(Angle - (Math.PI / 2), LabelPlane.Normal);
                    }
                    break;
                case AutoRotateType.FollowQuad:
                    double RotationAngle = 0;
                    // A quadrant code not listed here leaves the rotation at 0, the same as "R".
                    switch (ViewQuad)
                    {
                        case "FL":
                        case "FR":
                            RotationAngle = -Math.PI / 2;
                            break;
                        case "R":
                            RotationAngle = 0;
                            break;
                        case "BR":
                        case "BL":
                            RotationAngle = Math.PI/2;
                            break;
                        case "L":
                            RotationAngle = Math.PI;
                            break;
                    }
                    TextDirection = PlaneUp.RotateBy(RotationAngle, LabelPlane.Normal);
                    break;
                case AutoRotateType.FollowConnection:
                    // A rotation of 0 returns plane up unchanged.
                    TextDirection = PlaneUp.RotateBy(0, LabelPlane.Normal);
                    break;
                default:
                    TextDirection = PlaneUp.RotateBy(0, LabelPlane.Normal);
                    break;
            }

            return TextDirection;
        }

        /// <summary>
        /// Matching is case-sensitive, and null is returned for anything that is not a Part3d or
        /// for any other view string.
        /// </summary>
        public static Plane GetLabelPlane(ILabel labelable, String ViewString){
            if (labelable is Part3d){
                Part3d part3d = (Part3d)labelable;
                switch (ViewString)
                {
                    case "TOP":
                        return part3d.TopPlane;
                    case "BOTTOM":
                        return part3d.BottomPlane;
                    case "LEFT":
                        return part3d.LeftPlane;
                    case "RIGHT":
                        return part3d.RightPlane;
                    case "FRONT":
                        return part3d.FrontPlane;
                    case "BACK":
                        return part3d.BackPlane;
                }
            }

            return null;
        }
    }
}
