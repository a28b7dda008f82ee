/*
 * Stores Part3d objects on AutoCAD entities and rebuilds them later, using two stores per entity.
 * The XData, registered under the application name Part3d, holds the type name, placement and axes
 * of the part and of every Hanger sub-part. An extension dictionary tree holds string properties,
 * numeric dimensions and labels. WriteDataToEntity registers the application, writes the XData and
 * then builds the dictionary tree. EntityToPart reads the XData first, to learn the concrete type
 * and the sub-part counts, then walks the tree using the same key names. Reader and writer rely on
 * one fixed value order and one key-naming scheme, so a change on one side must be matched on the
 * other.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using SolteNo.StructureKit.Parts;
using System;
using System.Reflection;

namespace SolteNo.StructureKit
{
   /// <summary>
   /// Class that works with SolteNo. Reads and Writes XData to the selected entities.
   /// </summary>
   public static class EntityIO
   {
      #region Constants
      /// <summary>
      /// Group code of the first XData item, which names the registered application that the
      /// following values belong to.
      /// </summary>
      public const int RAN = 1001;  // for regapp data tags (string)
      /// <summary>
      /// In DXF this code is a world-space position, which is moved, rotated and scaled along with
      /// the entity. It holds each part's Location.
      /// </summary>
      public const int WXC = 1011;  // for world xyz coords
      /// <summary>
      /// Used for both the direction and the normal axis. In DXF this code is a world-space
      /// displacement: it is transformed with the entity but not translated.
      /// </summary>
      public const int WXD = 1012;  // 3D Direction vector.
      /// <summary>
      /// Group code for the 16-bit counts that open each Hanger sub-part section. The values are
      /// written as Int16 and unboxed as Int16 when read.
      /// </summary>
      public const int I16 = 1070;  // for Int16
      /// <summary>
      /// Group code for the single double stored in each Dims Xrecord.
      /// </summary>
      public const int REAL = 1040;  // for double
      /// <summary>
      /// Group code for part type names in XData and for the single string in each Props Xrecord.
      /// </summary>
      public const int STR = 1000;  // For string
      /// <summary>
      /// Used in two roles: as the registered application name for XData, and as the key of the
      /// root DBDictionary inside each entity's extension dictionary.
      /// </summary>
      public const string RegAppNamePart3d = "Part3d";
      #endregion

      #region Helper Classes
      /// <summary>
      /// Gets the working database
      /// </summary>
      public static Database WorkingDB
      {
         // Each getter reads HostApplicationServices.WorkingDatabase on every access. They
         // therefore follow whichever database is current at the moment of the call, not one
         // captured earlier.
         get
         {
            return HostApplicationServices.WorkingDatabase;
         }
      }

      /// <summary>
      /// Gets the transaction manager for the working database.
      /// </summary>
      public static TransactionManager TransMan
      {
         // AddRegAppTableRecord, AddToDatabase, the one-argument WriteDataToEntity and
         // EntityToPart start their transactions through this property.
         get
         {
            return HostApplicationServices.WorkingDatabase.TransactionManager;
         }
      }
      #endregion


      #region Add Database items
      /// <summary>
      /// AutoCAD refuses XData whose leading 1001 item names an unregistered application, so
      /// WriteDataToEntity calls this before assigning XData. Registering a name that already
      /// exists changes nothing.
      /// </summary>
      public static void AddRegAppTableRecord(string regAppName)
      {
         // Uses a regular transaction of its own, separate from any transaction the caller holds.
         using (Transaction trans = TransMan.StartTransaction())
         {
            try
            {
               // Opened for read so that the common case, an already registered name, needs no
               // write access. The false argument means erased objects are not opened.
               using (RegAppTable regTable = (RegAppTable)trans.GetObject(HostApplicationServices.WorkingDatabase.RegAppTableId, OpenMode.ForRead, false))
               {
                  if (!regTable.Has(regAppName))
                  {
                     // Write access is requested only when a record must actually be added.
                     regTable.UpgradeOpen();
                     RegAppTableRecord regTabRec = new RegAppTableRecord();
                     regTabRec.Name = regAppName;
                     regTable.Add(regTabRec);
                     // Hands the new record to the transaction, so it is kept on commit and
                     // dropped on abort.
                     trans.AddNewlyCreatedDBObject(regTabRec, true);
                  }
               }
               trans.Commit();
            }
            catch
            {
               // Any failure is swallowed after the abort, so the caller gets no signal. A later
               // XData assignment using the unregistered name would then throw inside
               // WriteDataToEntity and be reported there as false.
               trans.Abort();
            }
         }
      }

      /// <summary>
      /// Appends an entity that is not yet in the database to model space of the working database.
      /// Returns true after commit, or false if any step throws.
      /// </summary>
      internal static bool AddToDatabase(Entity solid)
      {
         bool result = false;
         using (OpenCloseTransaction trans = TransMan.StartOpenCloseTransaction())
         {
            try
            {
               // The block table is read only to look up the model-space record id.
               BlockTable bt = (BlockTable)trans.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead, false);
               // Model space is opened for write because AppendEntity changes it. The entity
               // receives its ObjectId at this step.
               BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
               btr.AppendEntity(solid);
               // Registers the entity with the transaction so it is committed along with model
               // space.
               trans.AddNewlyCreatedDBObject(solid, true);
               bt.Dispose();
               btr.Dispose();
               trans.Commit();
               result = true;
            }
            catch
            {
               // After an abort nothing from this call stays in the database, and result is
               // reported as false.
               trans.Abort();
               result = false;
            }
         }
         return result;
      }
      #endregion

      #region Convert to/from Part
      /// <summary>
      /// Convenience overload. It opens the entity behind part.ObjId in its own open-close
      /// transaction, delegates to the three-argument overload and commits. The commit runs whether
      /// the helper returned true or false, so anything written before a caught exception is kept.
      /// </summary>
      public static bool WriteDataToEntity(Part3d part)
      {
         using (OpenCloseTransaction tr = TransMan.StartOpenCloseTransaction())
         {
            // Opened only for read; the helper upgrades it to write itself. If the id does not
            // resolve to an Entity, ent is null, the helper's first access throws inside its try,
            // and false comes back.
            using (Entity ent = tr.GetObject(part.ObjId, OpenMode.ForRead) as Entity)
            {
               bool result = WriteDataToEntity(part, ent, tr);
               tr.Commit();
               return result;
            }
         }
      }

      /// <summary>
      /// Writes to an entity it's Xdata and parent for a Part3D
      /// </summary>
      /// <param name="part"></param>
      /// <param name="ent"></param>
      /// <param name="tr"></param>
      public static bool WriteDataToEntity(Part3d part, Entity ent, OpenCloseTransaction tr)
      {
         // Every step below is inside one try, so any exception ends the method with false and
         // performs no rollback itself. Whether partial writes survive depends on whether the
         // caller commits tr.
         try
         {
            // Upgraded once here so that the XData assignment and the extension-dictionary
            // creation below can both write through the same open object.
            if (!ent.IsWriteEnabled)
            {
               ent.UpgradeOpen();
            }

            // The layer record is opened only to be tested and is disposed straight after. A null
            // result skips the test.
            using (LayerTableRecord ltr = tr.GetObject(ent.LayerId, OpenMode.ForRead) as LayerTableRecord)
            {
               if (ltr != null)
               {
                  // Parts on hidden, locked or frozen layers are reported as false before any
                  // XData or dictionary data is written.
                  if (ltr.IsHidden || ltr.IsLocked || ltr.IsFrozen)
                  {
                     return false;
                  }
               }
            }

            
            // Runs in its own transaction on the working database, so the name is registered
            // before the buffer below refers to it.
            AddRegAppTableRecord(RegAppNamePart3d);
            // XData layout for every part: [0] 1001 application name, [1] 1000 part name, [2] 1011
            // location, [3] 1012 direction, [4] 1012 normal. EntityToPart reads these by fixed
            // index, so their order must stay as it is.
            ResultBuffer rb = new ResultBuffer();
            rb.Add(new TypedValue(RAN, RegAppNamePart3d)); // (1001)
            // EntityToPart resolves this name through PartNames.GetTypeOf, so it must be a name
            // that lookup knows.
            rb.Add(new TypedValue(STR, (part.PartName)));  // Part Name (1000)
            rb.Add(new TypedValue(WXC, (part.Location)));  // Origin of Block (1011)
            // set the vector
            {
               // Each vector is carried as a Point3d with the same X, Y and Z, because the 1012
               // TypedValue holds a point. EntityToPart turns it back with GetAsVector.
               Point3d pt = new Point3d(part.Direction.X, part.Direction.Y, part.Direction.Z);
               rb.Add(new TypedValue(WXD, pt));  // The primary axis for measuring/aligning (1012)
               pt = new Point3d(part.Normal.X, part.Normal.Y, part.Normal.Z);
               rb.Add(new TypedValue(WXD, pt));  // The secondary axis(1012)
            }
            // A Hanger appends four sections in the order arms, lowers, uppers, brace assemblies.
            // Each section starts with a 1070 count followed by the parts' values. Example with 2
            // arms, 1 lower, 0 uppers and 1 brace assembly: count at 5, arms at 6-13, count at 14,
            // lower at 15-18, count 0 at 19, brace count at 20, brace data at 21-36.
            if (part is Hanger)
            {
               Hanger h = (Hanger)part;
               // The count is narrowed to Int16 to fit code 1070. The reader takes this stored
               // value as its loop bound for the section.
               rb.Add(new TypedValue(I16, (Int16)h.Arms.Count));
               foreach (Part3d p in h.Arms)
               {
                  rb.Add(new TypedValue(STR, (p.PartName)));  // Part Name (1000)
                  rb.Add(new TypedValue(WXC, (p.Location)));  // Origin of Block (1011)
                                                              // set the vector
                  {
                     Point3d pt = new Point3d(p.Direction.X, p.Direction.Y, p.Direction.Z);
                     rb.Add(new TypedValue(WXD, pt));  // The primary axis for measuring/aligning (1012)
                     pt = new Point3d(p.Normal.X, p.Normal.Y, p.Normal.Z);
                     rb.Add(new TypedValue(WXD, pt));  // The secondary axis(1012)
                  }

               }
               // The lowers section starts at the index just past the last arm's four values.
               rb.Add(new TypedValue(I16, (Int16)h.Lowers.Count));
               foreach (Part3d p in h.Lowers)
               {
                  rb.Add(new TypedValue(STR, (p.PartName)));  // Part Name (1000)
                  rb.Add(new TypedValue(WXC, (p.Location)));  // Origin of Block (1011)
                                                              // set the vector
                  {
                     Point3d pt = new Point3d(p.Direction.X, p.Direction.Y, p.Direction.Z);
                     rb.Add(new TypedValue(WXD, pt));  // The primary axis for measuring/aligning (1012)
                     pt = new Point3d(p.Normal.X, p.Normal.Y, p.Normal.Z);
                     rb.Add(new TypedValue(WXD, pt));  // The secondary axis(1012)
                  }
               }
               // When there are no uppers, only the count 0 is written and the brace count follows
               // immediately.
               rb.Add(new TypedValue(I16, (Int16)h.Uppers.Count));
               foreach (Part3d p in h.Uppers)
               {
                  rb.Add(new TypedValue(STR, (p.PartName)));  // Part Name (1000)
                  rb.Add(new TypedValue(WXC, (p.Location)));  // Origin of Block (1011)
                                                              // set the vector
                  {
                     Point3d pt = new Point3d(p.Direction.X, p.Direction.Y, p.Direction.Z);
                     rb.Add(new TypedValue(WXD, pt));  // The primary axis for measuring/aligning (1012)
                     pt = new Point3d(p.Normal.X, p.Normal.Y, p.Normal.Z);
                     rb.Add(new TypedValue(WXD, pt));  // The secondary axis(1012)
                  }
               }
               // Each brace assembly writes 16 values: its own four, then the suspension part, the
               // ceiling brace and the hanger brace, four each. This matches the order the reader
               // consumes them in.
               rb.Add(new TypedValue(I16, (Int16)h.BraceAssemblies.Count));
               foreach (BraceArm barm in h.BraceAssemblies)
               {
                  rb.Add(new TypedValue(STR, (barm.PartName)));
                  rb.Add(new TypedValue(WXC, (barm.Location)));
                  // set the vector
                  {
                     Point3d pt = new Point3d(barm.Direction.X, barm.Direction.Y, barm.Direction.Z);
                     rb.Add(new TypedValue(WXD, pt));  // The primary axis for measuring/aligning (1012)
                     pt = new Point3d(barm.Normal.X, barm.Normal.Y, barm.Normal.Z);
                     rb.Add(new TypedValue(WXD, pt));  // The secondary axis(1012)
                  }
                  //Suspension Part
                  {
                     // The three nested parts are written with exactly the same four-value pattern
                     // as ordinary sub-parts.
                     Part3d p = barm.SuspensionPart;
                     rb.Add(new TypedValue(STR, (p.PartName)));  // Part Name (1000)
                     rb.Add(new TypedValue(WXC, (p.Location)));  // Origin of Block (1011)
                                                                 // set the vector
                     {
                        Point3d pt = new Point3d(p.Direction.X, p.Direction.Y, p.Direction.Z);
                        rb.Add(new TypedValue(WXD, pt));  // The primary axis for measuring/aligning (1012)
                        pt = new Point3d(p.Normal.X, p.Normal.Y, p.Normal.Z);
                        rb.Add(new TypedValue(WXD, pt));  // The secondary axis(1012)
                     }
                  }
                  //Ceiling Brace
                  {
                     Part3d p = barm.CeilingBrace;
                     rb.Add(new TypedValue(STR, (p.PartName)));  // Part Name (1000)
                     rb.Add(new TypedValue(WXC, (p.Location)));  // Origin of Block (1011)
                                                                 // set the vector
                     {
                        Point3d pt = new Point3d(p.Direction.X, p.Direction.Y, p.Direction.Z);
                        rb.Add(new TypedValue(WXD, pt));  // The primary axis for measuring/aligning (1012)
                        pt = new Point3d(p.Normal.X, p.Normal.Y, p.Normal.Z);
                        rb.Add(new TypedValue(WXD, pt));  // The secondary axis(1012)
                     }
                  }
                  //Hanger Brace
                  {
                     Part3d p = barm.HangerBrace;
                     rb.Add(new TypedValue(STR, (p.PartName)));  // Part Name (1000)
                     rb.Add(new TypedValue(WXC, (p.Location)));  // Origin of Block (1011)
                                                                 // set the vector
                     {
                        Point3d pt = new Point3d(p.Direction.X, p.Direction.Y, p.Direction.Z);
                        rb.Add(new TypedValue(WXD, pt));  // The primary axis for measuring/aligning (1012)
                        pt = new Point3d(p.Normal.X, p.Normal.Y, p.Normal.Z);
                        rb.Add(new TypedValue(WXD, pt));  // The secondary axis(1012)
                     }
                  }
               }
            }

            // Assigning XData for the Part3d application replaces whatever was stored under that
            // application before. Data of other applications is not part of this buffer.
            ent.XData = rb;
            rb.Dispose();

            // An extension dictionary is created only when the entity has none. Existing entries
            // under other keys are left in place.
            if (ent.ExtensionDictionary.IsNull)
            {
               ent.CreateExtensionDictionary();
            }

            // Opened for write because SetAt below adds the Part3d entry or replaces an existing
            // one.
            DBDictionary ed = tr.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary;
            DBDictionary dRoot, dProps, dDims, dLabels;
            {
               // A fresh root is created on every write and stored under Part3d. A repeated write
               // therefore points the entry at a new tree instead of merging into the previous
               // one.
               dRoot = new DBDictionary();
               ed.SetAt(RegAppNamePart3d, dRoot);
               // With TreatElementsAsHard the dictionary holds hard references to its entries.
               // Every nested dictionary below sets the same flag.
               dRoot.TreatElementsAsHard = true;
               tr.AddNewlyCreatedDBObject(dRoot, true);
            }
            {
               //Normal Part
               //add the props
               dProps = new DBDictionary();
               // Each property becomes an Xrecord keyed by the property name and holding a single
               // 1000 string. ReadPropsDictionary reads element 0 back.
               dRoot.SetAt("Props", dProps);
               dProps.TreatElementsAsHard = true;
               tr.AddNewlyCreatedDBObject(dProps, true);
               // add the props
               foreach (string key in part.Props.Keys)
               {
                  // The Xrecord's Data is set from this buffer before the record is stored. Both
                  // objects are wrapped in using blocks, so they are disposed at the end of each
                  // iteration.
                  using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(STR, part.Props[key])))
                  {
                     using (Xrecord xr = new Xrecord())
                     {
                        xr.Data = rbNew;
                        dProps.SetAt(key, xr);
                        tr.AddNewlyCreatedDBObject(xr, true);
                     }
                  }
               }
               // Disposed once filled; the reference is reused for the next Props dictionary.
               dProps.Dispose();
               //add the dims
               dDims = new DBDictionary();
               // Dims mirror Props, but each Xrecord holds one 1040 double, which
               // ReadDimsDictionary casts back to double.
               dRoot.SetAt("Dims", dDims);
               dDims.TreatElementsAsHard = true;
               tr.AddNewlyCreatedDBObject(dDims, true);
               // add the dims
               foreach (string key in part.Dims.Keys)
               {
                  using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(REAL, part.Dims[key])))
                  {
                     using (Xrecord xr = new Xrecord())
                     {
                        xr.Data = rbNew;
                        dDims.SetAt(key, xr);
                        tr.AddNewlyCreatedDBObject(xr, true);
                     }
                  }
               }
               dDims.Dispose();

               dLabels = new DBDictionary();
               // Labels exist only in the top-level root. Hanger sub-parts get Props and Dims but
               // no LABEL dictionary. LabelIO fills this one using the same transaction.
               dRoot.SetAt("LABEL", dLabels);
               dLabels.TreatElementsAsHard = true;
               tr.AddNewlyCreatedDBObject(dLabels, true);
               LabelIO.WriteAllLabels(tr, part, dLabels);
               dLabels.Dispose();

               //Add Hanger Parts
               if (part is Hanger)
               {
                  // Sub-part dictionaries sit directly under the root, keyed by role plus a
                  // 1-based index, such as Arm1, Arm2, Lower1, Upper1. EntityToPart rebuilds the
                  // same keys from the XData counts.
                  Hanger h = (Hanger)part;
                  for (int i = 0; i < h.Arms.Count; i++)
                  {
                     Part3d p = h.Arms[i];
                     // The index is 1-based: Arms[0] is stored as Arm1.
                     string keyName = "Arm" + (i + 1).ToString();
                     DBDictionary d1;
                     {
                        d1 = new DBDictionary();
                        dRoot.SetAt(keyName, d1);
                        d1.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(d1, true);
                        //add the props
                        dProps = new DBDictionary();
                        d1.SetAt("Props", dProps);
                        dProps.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(dProps, true);
                        // add the props
                        foreach (string key in p.Props.Keys)
                        {
                           using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(STR, p.Props[key])))
                           {
                              using (Xrecord xr = new Xrecord())
                              {
                                 xr.Data = rbNew;
                                 dProps.SetAt(key, xr);
                                 tr.AddNewlyCreatedDBObject(xr, true);
                              }
                           }
                        }
                        dProps.Dispose();
                        //add the dims
                        dDims = new DBDictionary();
                        d1.SetAt("Dims", dDims);
                        dDims.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(dDims, true);
                        // add the dims
                        foreach (string key in p.Dims.Keys)
                        {
                           using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(REAL, p.Dims[key])))
                           {
                              using (Xrecord xr = new Xrecord())
                              {
                                 xr.Data = rbNew;
                                 dDims.SetAt(key, xr);
                                 tr.AddNewlyCreatedDBObject(xr, true);
                              }
                           }
                        }
                        dDims.Dispose();
                     }
                  }
                  for (int i = 0; i < h.Lowers.Count; i++)
                  {
                     Part3d p = h.Lowers[i];
                     // Same layout as the arm dictionaries, keyed Lower1, Lower2 and so on.
                     string keyName = "Lower" + (i + 1).ToString();
                     DBDictionary d1;
                     {
                        d1 = new DBDictionary();
                        dRoot.SetAt(keyName, d1);
                        d1.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(d1, true);
                        //add the props
                        dProps = new DBDictionary();
                        d1.SetAt("Props", dProps);
                        dProps.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(dProps, true);
                        // add the props
                        foreach (string key in p.Props.Keys)
                        {
                           using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(STR, p.Props[key])))
                           {
                              using (Xrecord xr = new Xrecord())
                              {
                                 xr.Data = rbNew;
                                 dProps.SetAt(key, xr);
                                 tr.AddNewlyCreatedDBObject(xr, true);
                              }
                           }
                        }
                        dProps.Dispose();
                        //add the dims
                        dDims = new DBDictionary();
                        d1.SetAt("Dims", dDims);
                        dDims.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(dDims, true);
                        // add the dims
                        foreach (string key in p.Dims.Keys)
                        {
                           using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(REAL, p.Dims[key])))
                           {
                              using (Xrecord xr = new Xrecord())
                              {
                                 xr.Data = rbNew;
                                 dDims.SetAt(key, xr);
                                 tr.AddNewlyCreatedDBObject(xr, true);
                              }
                           }
                        }
                        dDims.Dispose();
                     }
                  }
                  for (int i = 0; i < h.Uppers.Count; i++)
                  {
                     Part3d p = h.Uppers[i];
                     // Same layout again, keyed Upper1, Upper2 and so on.
                     string keyName = "Upper" + (i + 1).ToString();
                     DBDictionary d1;
                     {
                        d1 = new DBDictionary();
                        dRoot.SetAt(keyName, d1);
                        d1.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(d1, true);
                        //add the props
                        dProps = new DBDictionary();
                        d1.SetAt("Props", dProps);
                        dProps.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(dProps, true);
                        // add the props
                        foreach (string key in p.Props.Keys)
                        {
                           using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(STR, p.Props[key])))
                           {
                              using (Xrecord xr = new Xrecord())
                              {
                                 xr.Data = rbNew;
                                 dProps.SetAt(key, xr);
                                 tr.AddNewlyCreatedDBObject(xr, true);
                              }
                           }
                        }
                        dProps.Dispose();
                        //add the dims
                        dDims = new DBDictionary();
                        d1.SetAt("Dims", dDims);
                        dDims.TreatElementsAsHard = true;
                        tr.AddNewlyCreatedDBObject(dDims, true);
                        // add the dims
                        foreach (string key in p.Dims.Keys)
                        {
                           using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(REAL, p.Dims[key])))
                           {
                              using (Xrecord xr = new Xrecord())
                              {
                                 xr.Data = rbNew;
                                 dDims.SetAt(key, xr);
                                 tr.AddNewlyCreatedDBObject(xr, true);
                              }
                           }
                        }
                        dDims.Dispose();
                     }
                  }
                  // Each brace assembly produces three dictionaries sharing one index: Bracing
                  // Upper for the ceiling brace, Bracing Arm for the suspension part and Bracing
                  // Attachment for the hanger brace. The assembly's own Props and Dims are not
                  // stored.
                  for (int i = 0; i < h.BraceAssemblies.Count; i++)
                  {
                     BraceArm barm = h.BraceAssemblies[i] as BraceArm;
                     //Ceiling Brace
                     {
                        Part3d p = barm.CeilingBrace;
                        // The ceiling brace is keyed Bracing Upper; the reader looks it up by this
                        // same key.
                        string keyName = "Bracing Upper" + (i + 1).ToString();
                        DBDictionary d1;
                        {
                           d1 = new DBDictionary();
                           dRoot.SetAt(keyName, d1);
                           d1.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(d1, true);
                           //add the props
                           dProps = new DBDictionary();
                           d1.SetAt("Props", dProps);
                           dProps.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(dProps, true);
                           // add the props
                           foreach (string key in p.Props.Keys)
                           {
                              using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(STR, p.Props[key])))
                              {
                                 using (Xrecord xr = new Xrecord())
                                 {
                                    xr.Data = rbNew;
                                    dProps.SetAt(key, xr);
                                    tr.AddNewlyCreatedDBObject(xr, true);
                                 }
                              }
                           }
                           dProps.Dispose();
                           //add the dims
                           dDims = new DBDictionary();
                           d1.SetAt("Dims", dDims);
                           dDims.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(dDims, true);
                           // add the dims
                           foreach (string key in p.Dims.Keys)
                           {
                              using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(REAL, p.Dims[key])))
                              {
                                 using (Xrecord xr = new Xrecord())
                                 {
                                    xr.Data = rbNew;
                                    dDims.SetAt(key, xr);
                                    tr.AddNewlyCreatedDBObject(xr, true);
                                 }
                              }
                           }
                           dDims.Dispose();
                        }
                     }
                     //Suspension Part
                     {
                        Part3d p = barm.SuspensionPart;
                        // The suspension part is keyed Bracing Arm plus the index.
                        string keyName = "Bracing Arm" + (i + 1).ToString();
                        DBDictionary d1;
                        {
                           d1 = new DBDictionary();
                           dRoot.SetAt(keyName, d1);
                           d1.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(d1, true);
                           //add the props
                           dProps = new DBDictionary();
                           d1.SetAt("Props", dProps);
                           dProps.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(dProps, true);
                           // add the props
                           foreach (string key in p.Props.Keys)
                           {
                              using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(STR, p.Props[key])))
                              {
                                 using (Xrecord xr = new Xrecord())
                                 {
                                    xr.Data = rbNew;
                                    dProps.SetAt(key, xr);
                                    tr.AddNewlyCreatedDBObject(xr, true);
                                 }
                              }
                           }
                           dProps.Dispose();
                           //add the dims
                           dDims = new DBDictionary();
                           d1.SetAt("Dims", dDims);
                           dDims.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(dDims, true);
                           // add the dims
                           foreach (string key in p.Dims.Keys)
                           {
                              using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(REAL, p.Dims[key])))
                              {
                                 using (Xrecord xr = new Xrecord())
                                 {
                                    xr.Data = rbNew;
                                    dDims.SetAt(key, xr);
                                    tr.AddNewlyCreatedDBObject(xr, true);
                                 }
                              }
                           }
                           dDims.Dispose();
                        }
                     }
                     //Hanger Brace
                     {
                        Part3d p = barm.HangerBrace;
                        // The hanger brace is keyed Bracing Attachment plus the index.
                        string keyName = "Bracing Attachment" + (i + 1).ToString();
                        DBDictionary d1;
                        {
                           d1 = new DBDictionary();
                           dRoot.SetAt(keyName, d1);
                           d1.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(d1, true);
                           //add the props
                           dProps = new DBDictionary();
                           d1.SetAt("Props", dProps);
                           dProps.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(dProps, true);
                           // add the props
                           foreach (string key in p.Props.Keys)
                           {
                              using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(STR, p.Props[key])))
                              {
                                 using (Xrecord xr = new Xrecord())
                                 {
                                    xr.Data = rbNew;
                                    dProps.SetAt(key, xr);
                                    tr.AddNewlyCreatedDBObject(xr, true);
                                 }
                              }
                           }
                           dProps.Dispose();
                           //add the dims
                           dDims = new DBDictionary();
                           d1.SetAt("Dims", dDims);
                           dDims.TreatElementsAsHard = true;
                           tr.AddNewlyCreatedDBObject(dDims, true);
                           // add the dims
                           foreach (string key in p.Dims.Keys)
                           {
                              using (ResultBuffer rbNew = new ResultBuffer(new TypedValue(REAL, p.Dims[key])))
                              {
                                 using (Xrecord xr = new Xrecord())
                                 {
                                    xr.Data = rbNew;
                                    dDims.SetAt(key, xr);
                                    tr.AddNewlyCreatedDBObject(xr, true);
                                 }
                              }
                           }
                           dDims.Dispose();
                        }
                     }
                  }
               }
               // Flags the entity's graphics as changed once all data has been written, so the
               // display can refresh.
               ent.RecordGraphicsModified(true);
            }
         }
         catch (System.Exception)
         {
            // Objects already added to tr before the exception stay in the transaction and are
            // kept if the caller commits.
            return false;
         }
         return true;
      } 

      /// <summary>
      /// Updates only the existing property Xrecords under Part3d/Props with values from
      /// part.Props. Keys missing on either side are skipped, and nothing is added or removed.
      /// Returns false when the Part3d root or its Props dictionary is absent.
      /// </summary>
      public static bool WritePropsToEntity(Part3d part, Entity ent, OpenCloseTransaction tr)
      {
         //Get Root
         DBDictionary dRoot = tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
         DBDictionary dProps;
         // Here dRoot is the entity's extension dictionary and dProps is the Part3d root inside
         // it, one level off from the names used in WriteDataToEntity.
         if (dRoot != null && dRoot.Contains(RegAppNamePart3d))
         {
            dProps = tr.GetObject(dRoot.GetAt(RegAppNamePart3d), OpenMode.ForRead) as DBDictionary;
         }
         else
         {
            if (dRoot != null) dRoot.Dispose();
            return false;
         }

         DBDictionary dAllProps;
         //Get All Props
         if (dProps != null && dProps.Contains("Props"))
         {
            // The name dAllProps refers to the Props dictionary, which is the one holding the
            // property Xrecords.
            dAllProps = tr.GetObject(dProps.GetAt("Props"), OpenMode.ForRead) as DBDictionary;
         }
         else
         {
            if (dProps != null) dProps.Dispose();
            return false;
         }

         // The Props entry can exist but refer to some other object type, in which case the cast
         // above yields null.
         if (dAllProps == null)
         {
            return false;
         }
         //Loop through each prop
         foreach (string key in part.Props.Keys)
         {
            //Write Each Prop
            if (dAllProps.Contains(key))
            {
               // Opened for read and upgraded only once a matching record is found.
               Xrecord xr = tr.GetObject(dAllProps.GetAt(key), OpenMode.ForRead) as Xrecord;
               if (xr != null)
               {
                  xr.UpgradeOpen();
                  // Only element 0 is replaced; any further values in the Xrecord are carried over
                  // unchanged.
                  TypedValue[] rbValues = xr.Data.AsArray();
                  //Chg key to prop value
                  rbValues[0] = new TypedValue(EntityIO.STR, part.Props[key]);
                  //reset
                  xr.Data = new ResultBuffer(rbValues);
                  // Called for each changed record, so the entity's graphics are flagged whenever
                  // any property changes.
                  ent.RecordGraphicsModified(true);
                  xr.Dispose();
               }
            }
         }
         // Returns true even when none of the keys matched.
         return true;
      }

      /// <summary>
      /// Converts an entity's Xdata and return a Part
      /// </summary>
      /// <param name="ent"></param>
      /// <returns></returns>
      public static Part3d EntityToPart(Entity ent)
      {
         // Phase one reads the XData. It returns null if the entity has no Part3d XData, or if any
         // part name in it is unknown to PartNames.
         ResultBuffer rb = ent.GetXDataForApplication(RegAppNamePart3d);
         if (rb == null)
         {
            return null;
         }
         // Indices into values follow the layout written by WriteDataToEntity: 1 name, 2 location,
         // 3 direction, 4 normal, and 5 onward for Hanger sections.
         TypedValue[] values = rb.AsArray();
         Type t = PartNames.GetTypeOf((string)values[1].Value);
         if (t == null)
         {
            return null;
         }
         // Activator.CreateInstance needs a parameterless constructor, so every type PartNames can
         // return must provide one.
         Part3d p = (Part3d)Activator.CreateInstance(t);
         // Only the top-level part gets the entity's ObjectId and layer. Sub-parts built below get
         // neither.
         p.ObjId = ent.ObjectId;
         p.LayerID = ent.LayerId;
         p.Location = (Point3d)values[2].Value;
         p.Direction = ((Point3d)values[3].Value).GetAsVector();
         p.Normal = ((Point3d)values[4].Value).GetAsVector();
         //This is a hanger. Get the data from the hanger
         if (p is Hanger)
         {
            // count is a running index into values. Each section consumes one count slot plus four
            // slots per part. In the example of 2 arms, 1 lower and 0 uppers, count is 5, 14, 19
            // and 20 at the four section counts.
            int count = 5;
            int ArmCount = (Int16)values[count].Value;
            count++;
            for (int i = 0; i < ArmCount; i++)
            {
               // An unknown sub-part name abandons the whole read with null, not just that
               // sub-part.
               t = PartNames.GetTypeOf((string)values[count].Value);
               if (t == null)
               {
                  return null;
               }

               Part3d armPart = (Part3d)Activator.CreateInstance(t);
               armPart.Location = (Point3d)values[count + 1].Value;
               armPart.Direction = ((Point3d)values[count + 2].Value).GetAsVector();
               armPart.Normal = ((Point3d)values[count + 3].Value).GetAsVector();
               ((Hanger)p).Arms.Add(armPart);
               // Advances past name, location, direction and normal to the next part or section
               // count.
               count += 4;
            }
            // Read from the index reached after the last arm; a wrong arm count would shift every
            // later index.
            int LowerCount = (Int16)values[count].Value;
            count++;
            for (int i = 0; i < LowerCount; i++)
            {
               t = PartNames.GetTypeOf((string)values[count].Value);
               if (t == null)
               {
                  return null;
               }

               Part3d lowerPart = (Part3d)Activator.CreateInstance(t);
               lowerPart.Location = (Point3d)values[count + 1].Value;
               lowerPart.Direction = ((Point3d)values[count + 2].Value).GetAsVector();
               lowerPart.Normal = ((Point3d)values[count + 3].Value).GetAsVector();
               ((Hanger)p).Lowers.Add(lowerPart);
               count += 4;
            }
            int UpperCount = (Int16)values[count].Value;
            count++;
            for (int i = 0; i < UpperCount; i++)
            {
               t = PartNames.GetTypeOf((string)values[count].Value);
               if (t == null)
               {
                  return null;
               }

               Part3d upperPart = (Part3d)Activator.CreateInstance(t);
               upperPart.Location = (Point3d)values[count + 1].Value;
               upperPart.Direction = ((Point3d)values[count + 2].Value).GetAsVector();
               upperPart.Normal = ((Point3d)values[count + 3].Value).GetAsVector();
               ((Hanger)p).Uppers.Add(upperPart);
               count += 4;
            }

            // Brace data sits in its own try with an empty catch. If values ends before the brace
            // count, or an item has an unexpected type, the exception is dropped and the Hanger
            // keeps what was read so far. An assembly is added only after all four of its parts
            // parse, so a partly read one is discarded.
            try
            {
               int BraceAssemblyCount = (Int16)values[count].Value;
               count++;
               for (int i = 0; i < BraceAssemblyCount; i++)
               {
                  t = PartNames.GetTypeOf((string)values[count].Value);
                  if (t == null)
                  {
                     return null;
                  }

                  // The cast throws if the named type is not a BraceArm, and the catch below
                  // absorbs that.
                  BraceArm BArm = (BraceArm)Activator.CreateInstance(t);
                  BArm.Location = (Point3d)values[count + 1].Value;
                  BArm.Direction = ((Point3d)values[count + 2].Value).GetAsVector();
                  BArm.Normal = ((Point3d)values[count + 3].Value).GetAsVector();
                  count += 4;

                  // The three nested parts follow in the writer's order: suspension part, ceiling
                  // brace, hanger brace.
                  t = PartNames.GetTypeOf((string)values[count].Value);
                  if (t == null)
                  {
                     return null;
                  }
                  Part3d suspensionPart = (Part3d)Activator.CreateInstance(t);
                  suspensionPart.Location = (Point3d)values[count + 1].Value;
                  suspensionPart.Direction = ((Point3d)values[count + 2].Value).GetAsVector();
                  suspensionPart.Normal = ((Point3d)values[count + 3].Value).GetAsVector();
                  count += 4;

                  t = PartNames.GetTypeOf((string)values[count].Value);
                  if (t == null)
                  {
                     return null;
                  }
                  Part3d ceilingBrace = (Part3d)Activator.CreateInstance(t);
                  ceilingBrace.Location = (Point3d)values[count + 1].Value;
                  ceilingBrace.Direction = ((Point3d)values[count + 2].Value).GetAsVector();
                  ceilingBrace.Normal = ((Point3d)values[count + 3].Value).GetAsVector();
                  count += 4;

                  t = PartNames.GetTypeOf((string)values[count].Value);
                  if (t == null)
                  {
                     return null;
                  }
                  Part3d hangerBrace = (Part3d)Activator.CreateInstance(t);
                  hangerBrace.Location = (Point3d)values[count + 1].Value;
                  hangerBrace.Direction = ((Point3d)values[count + 2].Value).GetAsVector();
                  hangerBrace.Normal = ((Point3d)values[count + 3].Value).GetAsVector();
                  count += 4;

                  // The assembly is filled and added only here, after all sixteen values have been
                  // consumed.
                  BArm.SuspensionPart = suspensionPart;
                  // The ceiling and hanger braces must be BracePart instances; otherwise the cast
                  // throws into the catch.
                  BArm.CeilingBrace = (BracePart)ceilingBrace;
                  BArm.HangerBrace = (BracePart)hangerBrace;
                  ((Hanger)p).BraceAssemblies.Add(BArm);
               }
            }
            catch (Exception)
            {
            }
         }
         rb.Dispose();

         // phase II - read the extension dictionary
         using (OpenCloseTransaction tr = TransMan.StartOpenCloseTransaction())
         {
            // Phase two reads the extension dictionary in a separate transaction. Any exception
            // here aborts it and returns null, discarding the part already built from XData.
            try
            {
               DBDictionary dRoot = tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;

               // Each step checks Contains, a non-null id and a valid id before opening. An entity
               // whose extension dictionary has no Part3d entry therefore returns the part with
               // its default properties and dimensions.
               if (dRoot.Contains(RegAppNamePart3d))
               {
                  if (!(dRoot.GetAt(RegAppNamePart3d).IsNull))
                  {
                     if (dRoot.GetAt(RegAppNamePart3d).IsValid)
                     {
                        DBDictionary dStart = tr.GetObject(dRoot.GetAt(RegAppNamePart3d), OpenMode.ForRead) as DBDictionary;

                        if (dStart.Contains("LABEL"))
                        {
                           if (!(dStart.GetAt("LABEL").IsNull))
                           {
                              if (dStart.GetAt("LABEL").IsValid)
                              {
                                 DBDictionary dLabels = tr.GetObject(dStart.GetAt("LABEL"), OpenMode.ForRead) as DBDictionary;
                                 // LabelIO fills p's labels from this dictionary using the same
                                 // transaction.
                                 LabelIO.ReadLabels(tr, dLabels, p);
                                 dLabels.Dispose();
                              }
                           }
                        }

                        if (dStart.Contains("Props"))
                        {
                           if (!(dStart.GetAt("Props").IsNull))
                           {
                              if (dStart.GetAt("Props").IsValid)
                              {
                                 DBDictionary dProps = tr.GetObject(dStart.GetAt("Props"), OpenMode.ForRead) as DBDictionary;
                                 // Props are read before Dims because ReadDimsDictionary checks
                                 // the Version property to convert older Clevis data.
                                 ReadPropsDictionary(dProps, p, tr);
                                 dProps.Dispose();
                                 // Dims is assumed to exist whenever Props does; it is opened
                                 // without the checks used for Props.
                                 DBDictionary dDims = tr.GetObject(dStart.GetAt("Dims"), OpenMode.ForRead) as DBDictionary;
                                 ReadDimsDictionary(dDims, p, tr);
                                 dDims.Dispose();

                                 if (p is Hanger)
                                 {
                                    Hanger h = (Hanger)p;
                                    // The sub-part counts come from phase one. Each index needs a
                                    // matching key such as Arm1 in the tree, as written by
                                    // WriteDataToEntity.
                                    for (int i = 0; i < h.Arms.Count; i++)
                                    {
                                       string key = "Arm" + (i + 1).ToString();
                                       DBDictionary d1 = tr.GetObject(dStart.GetAt(key), OpenMode.ForRead) as DBDictionary;
                                       // Sub-part dictionaries are opened without the checks
                                       // applied to the root entries.
                                       dProps = tr.GetObject(d1.GetAt("Props"), OpenMode.ForRead) as DBDictionary;
                                       ReadPropsDictionary(dProps, h.Arms[i], tr);
                                       dProps.Dispose();
                                       dDims = tr.GetObject(d1.GetAt("Dims"), OpenMode.ForRead) as DBDictionary;
                                       ReadDimsDictionary(dDims, h.Arms[i], tr);
                                       dDims.Dispose();
                                       d1.Dispose();
                                    }
                                    for (int i = 0; i < h.Lowers.Count; i++)
                                    {
                                       string key = "Lower" + (i + 1).ToString();
                                       DBDictionary d1 = tr.GetObject(dStart.GetAt(key), OpenMode.ForRead) as DBDictionary;
                                       dProps = tr.GetObject(d1.GetAt("Props"), OpenMode.ForRead) as DBDictionary;
                                       ReadPropsDictionary(dProps, h.Lowers[i], tr);
                                       dProps.Dispose();
                                       dDims = tr.GetObject(d1.GetAt("Dims"), OpenMode.ForRead) as DBDictionary;
                                       ReadDimsDictionary(dDims, h.Lowers[i], tr);
                                       dDims.Dispose();
                                       d1.Dispose();
                                    }
                                    for (int i = 0; i < h.Uppers.Count; i++)
                                    {
                                       string key = "Upper" + (i + 1).ToString();
                                       DBDictionary d1 = tr.GetObject(dStart.GetAt(key), OpenMode.ForRead) as DBDictionary;
                                       dProps = tr.GetObject(d1.GetAt("Props"), OpenMode.ForRead) as DBDictionary;
                                       ReadPropsDictionary(dProps, h.Uppers[i], tr);
                                       dProps.Dispose();
                                       dDims = tr.GetObject(d1.GetAt("Dims"), OpenMode.ForRead) as DBDictionary;
                                       ReadDimsDictionary(dDims, h.Uppers[i], tr);
                                       dDims.Dispose();
                                       d1.Dispose();
                                    }
                                    // Key names match the writer: Bracing Upper for the ceiling
                                    // brace, Bracing Arm for the suspension part and Bracing
                                    // Attachment for the hanger brace.
                                    for (int i = 0; i < h.BraceAssemblies.Count; i++)
                                    {
                                       // Every entry in BraceAssemblies was created as a BraceArm
                                       // in phase one, so this cast matches what was added.
                                       BraceArm braceArm = (BraceArm)(h.BraceAssemblies[i]);
                                       //Ceiling Brace
                                       {
                                          Part3d p1 = braceArm.CeilingBrace;
                                          string key = "Bracing Upper" + (i + 1).ToString();
                                          DBDictionary d1 = tr.GetObject(dStart.GetAt(key), OpenMode.ForRead) as DBDictionary;
                                          dProps = tr.GetObject(d1.GetAt("Props"), OpenMode.ForRead) as DBDictionary;
                                          ReadPropsDictionary(dProps, p1, tr);
                                          dProps.Dispose();
                                          dDims = tr.GetObject(d1.GetAt("Dims"), OpenMode.ForRead) as DBDictionary;
                                          ReadDimsDictionary(dDims, p1, tr);
                                          dDims.Dispose();
                                          d1.Dispose();
                                       }
                                       //Suspension Part
                                       {
                                          Part3d p1 = braceArm.SuspensionPart;
                                          string key = "Bracing Arm" + (i + 1).ToString();
                                          DBDictionary d1 = tr.GetObject(dStart.GetAt(key), OpenMode.ForRead) as DBDictionary;
                                          dProps = tr.GetObject(d1.GetAt("Props"), OpenMode.ForRead) as DBDictionary;
                                          ReadPropsDictionary(dProps, p1, tr);
                                          dProps.Dispose();
                                          dDims = tr.GetObject(d1.GetAt("Dims"), OpenMode.ForRead) as DBDictionary;
                                          ReadDimsDictionary(dDims, p1, tr);
                                          dDims.Dispose();
                                          d1.Dispose();
                                       }
                                       //Hanger Brace
                                       {
                                          Part3d p1 = braceArm.HangerBrace;
                                          string key = "Bracing Attachment" + (i + 1).ToString();
                                          DBDictionary d1 = tr.GetObject(dStart.GetAt(key), OpenMode.ForRead) as DBDictionary;
                                          dProps = tr.GetObject(d1.GetAt("Props"), OpenMode.ForRead) as DBDictionary;
                                          ReadPropsDictionary(dProps, p1, tr);
                                          dProps.Dispose();
                                          dDims = tr.GetObject(d1.GetAt("Dims"), OpenMode.ForRead) as DBDictionary;
                                          ReadDimsDictionary(dDims, p1, tr);
                                          dDims.Dispose();
                                          d1.Dispose();
                                       }
                                    }
                                 }
                              }
                           }
                        }
                        dStart.Dispose();
                     }
                  }
               }
               dRoot.Dispose();
               // Nothing was written, so the commit only closes the objects opened for read.
               tr.Commit();
            }
            catch
            {
               tr.Abort();
               return null;
            }
         }
         // The returned part carries the XData placement plus whatever props, dims and labels the
         // tree supplied.
         return p;
      }
      /// <summary>
      /// Reads the Dims Dictionary and Reassign's it's values
      /// </summary>
      /// <param name="dimsDict"></param>
      /// <param name="part"></param>
      /// <param name="tr"></param>
      /// <returns></returns>
      public static bool ReadDimsDictionary(DBDictionary dimsDict, Part3d part, Transaction tr)
      {
         // Walks the stored entries, not part.Dims. Stored keys unknown to the part are skipped,
         // and dims with no stored entry keep their current values.
         foreach (DBDictionaryEntry de in dimsDict)
         {
            // Each stored entry is opened, even when its key is then skipped.
            Xrecord xr = tr.GetObject(dimsDict.GetAt(de.Key), OpenMode.ForRead) as Xrecord;
            ResultBuffer rb1;
            rb1 = xr.Data;
            TypedValue[] tv = rb1.AsArray();
            if (part.Dims.ContainsKey(de.Key))
            {
               // Element 0 must be a double, as written with code 1040.
               part.Dims[de.Key] = (double)tv[0].Value;
               xr.Dispose();
               rb1.Dispose();
            }
         }
         //Switch to Clevis's depth format
         if (part is Clevis || part is ClevisBand)
         {
            //Clevis prior to update has empty version
            if (part.Props["Version"] == "")
            {
               // Runs only for Clevis or ClevisBand parts whose Version property is empty. The
               // Version key must exist in Props. Pipe Size takes the stored Object Width, and
               // Depth is rebuilt from it.
               double obWidth = part.Dims["Object Width"];
               double thick = part.Dims["Thickness"];
               // The gap is 2 for a Clevis and 4 for a ClevisBand.
               double gap = 2;
               if (part is ClevisBand)
               {
                  gap = 4;
               }
               part.Dims["Pipe Size"] = obWidth;
               // Example: Object Width 2 and Thickness 0.25 give 2 + 0.5 + 2 = 4.5 for a Clevis,
               // and 2 + 0.5 + 4 = 6.5 for a ClevisBand.
               part.Dims["Depth"] = obWidth + (thick * 2) + gap;
               // The stamp is the running assembly's Major.Minor, with the minor part padded to
               // two digits; for example, 3.5 becomes 3.05. A part carrying a non-empty Version
               // skips this conversion on later reads.
               string version = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "."
                   + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString().PadLeft(2, '0');
               part.Props["Version"] = version;
            }
         }
         // Always returns true.
         return true;
      }

      /// <summary>
      /// Reads the Props Dictionary and reassign's it's props
      /// </summary>
      /// <param name="propsDict"></param>
      /// <param name="part"></param>
      /// <param name="tr"></param>
      /// <returns></returns>
      public static bool ReadPropsDictionary(DBDictionary propsDict, Part3d part, Transaction tr)
      {
         // Only keys the part already defines are read; others are ignored. The Xrecord is opened
         // only for matching keys.
         foreach (DBDictionaryEntry de in propsDict)
         {
            if (part.Props.ContainsKey(de.Key))
            {
               Xrecord xr = tr.GetObject(propsDict.GetAt(de.Key), OpenMode.ForRead) as Xrecord;
               ResultBuffer rb1;
               rb1 = xr.Data;
               TypedValue[] tv = rb1.AsArray();
               // Element 0 must be a string, as written with code 1000.
               part.Props[de.Key] = (string)tv[0].Value;
               xr.Dispose();
               rb1.Dispose();
            }
         }
         // Always returns true.
         return true;
      }
      #endregion
   }
}
