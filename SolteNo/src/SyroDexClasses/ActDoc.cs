/*
 * Static shortcuts to AutoCAD's active document, its editor, the working database and that
 * database's transaction manager. The working database need not be the active document's database,
 * so WorkingDB, TransMan and the transaction properties follow HostApplicationServices rather than
 * ActiveDoc.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace SolteNo.SyroDexClasses
{
	public static class ActDoc
	{
		public static Autodesk.AutoCAD.ApplicationServices.Document ActiveDoc
		{
			get
			{
				return Application.DocumentManager.MdiActiveDocument;
			}
		}

		public static Editor ActiveEditor
		{
			get
			{
				return ActiveDoc.Editor;
			}
		}

		public static Database WorkingDB
		{
			get
			{
				return HostApplicationServices.WorkingDatabase;
			}
		}

		public static TransactionManager TransMan
		{
			get
			{
				return WorkingDB.TransactionManager;
			}
		}

		/// <summary>
		/// Each read starts a new transaction, which the caller must commit or dispose.
		/// </summary>
		public static Transaction StartNewTransaction
		{
			get
			{
				return TransMan.StartTransaction();
			}
		}

		public static OpenCloseTransaction StartNewOpenCloseTransaction
		{
			get
			{
				return TransMan.StartOpenCloseTransaction();
			}
		}

		public static string ActiveDocNameAndPath
		{
			get
			{
				string fileName = "";
				HostApplicationServices HAS = HostApplicationServices.Current;
				// FindFile resolves the document name to a full path; if it throws, the working
				// database's file name is returned instead.
				try
				{
					fileName = HAS.FindFile(ActiveDoc.Name, ActiveDoc.Database, FindFileHint.Default);
				}
				catch
				{
					fileName = HostApplicationServices.WorkingDatabase.Filename;
				}
				return fileName;
			}
		}


		public static void EditorWriteMessage(string MessageToWrite)
		{
			ActiveEditor.WriteMessage(MessageToWrite);
		}
	}
}
