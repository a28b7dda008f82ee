/*
 * Makes moves, rotations and scalings of entities with four duct and part class names also
 * transform the extended data attached to them, so stored points stay aligned with the geometry. A
 * single static instance is exposed so that registering and removing the overrule use the same
 * object.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.PlottingServices;
using SolteNo.Utilities;

namespace SolteNo
{
    class AecTransOverrule : TransformOverrule
    {
        private static AecTransOverrule thisInstance = new AecTransOverrule();
        public static AecTransOverrule theOverrule => thisInstance;

        public override void TransformBy(Entity entity, Matrix3d transform)
        {
            if (entity.ObjectId.ObjectClass.Name == "AecbDbDuctFitting" ||
                entity.ObjectId.ObjectClass.Name == "AecbDbDuct" ||
                entity.ObjectId.ObjectClass.Name == "AecbDbMvPart" ||
                entity.ObjectId.ObjectClass.Name == "AecbDbDuctFlex")
            {
                // Points, distances and directions kept in the XData follow the same matrix before
                // the base call moves the entity itself.
                entity.XDataTransformBy(transform);
            }
            base.TransformBy(entity, transform);
        }
    }
}
