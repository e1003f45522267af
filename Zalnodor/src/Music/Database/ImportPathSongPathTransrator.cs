/*
 * Maps an import-path source row to sync target values and decides what a sync step does with a
 * pair of rows, comparing song ids first and then the fields that feed the target.
 */
using System;
using System.Data;
using System.Data.OleDb;

using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Music.File;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database
{
	//=========================================================================================
	// ソース：インポートパス
	//-----------------------------------------------------------------------------------------
	internal class ImportPathSongPathTransrator : ISongFilePathTransrator
	{
		public string CnvTargetFolder(DataRow rSrc)
		{
			// A DBNull value here makes the cast throw. The regex removes, once, the first path
			// segment after any prefix ending in "//": "root/Music/Album" becomes "Music/Album",
			// "host//share/Music/" becomes "Music/", and a value with no '/' is unchanged.
			string importFolder = (string)rSrc["IMPORT_FOLDER"];
			importFolder = _RE.Replace(importFolder, "", 1);

			return importFolder;
		}

		public string CnvTargetFile(DataRow rSrc)
		{
			return (string)rSrc["FILE_NAME"];
		}

		public RowCompResult Comp(DataRow rDst, DataRow rSrc)
		{
			{
				string s = (string)rSrc["SONG_ID"];
				string d = (string)rDst["SONG_ID"];

				// A source id that sorts before the destination's gives Add, and one that sorts
				// after gives Delete; only ids that compare equal reach the field checks.
				int compResult = s.CompareTo(d);
				if (compResult < 0)
				{
					return RowCompResult.Add;
				}
				else if (0 < compResult)
				{
					return RowCompResult.Delete;
				}
			}

			// SONG_ID の比較
			if ((string)rSrc["SONG_ID"] != (string)rDst["SONG_ID"])
			{
				// Reached when the culture-sensitive CompareTo called the ids equal while their
				// ordinal text differs.
				return RowCompResult.Update;
			}

			// MODIFIED の比較
			if ((string)rSrc["MODIFIED"] != (string)rDst["MODIFIED"])
			{
				return RowCompResult.Update;
			}

			// TARGET_FOLDER の比較
			if (this.CnvTargetFolder(rSrc) != (string)rDst["TARGET_FOLDER"])
			{
				return RowCompResult.Update;
			}

			// FILE_NAME の比較
			if (this.CnvTargetFile(rSrc) != (string)rDst["FILE_NAME"])
			{
				return RowCompResult.Update;
			}

			return RowCompResult.None;
		}

		public void SyncCopy(DataRow rDst, DataRow rSrc)
		{
			// Copies every column with TARGET_ID and SYNC_ACTION reset to 0, then overwrites the
			// target columns with the converted values, so this order of steps matters.
			_StandardSyncCopy(rDst, rSrc);

			rDst["TARGET_FOLDER"] = this.CnvTargetFolder(rSrc);
			rDst["FILE_NAME"] = this.CnvTargetFile(rSrc);
		}

		static readonly System.Text.RegularExpressions.Regex _RE = new System.Text.RegularExpressions.Regex(@"(.*//)*[^/]*/");
		internal static void _StandardRowCopy(DataRow rDst, DataRow rSrc)
		{
			// Columns are taken from the source table and written by name; a differing column
			// count throws, and a source column name missing from the destination makes the
			// indexer throw.
			DataColumnCollection dstColumns = rSrc.Table.Columns;

			if (rDst.Table.Columns.Count != dstColumns.Count)
			{
				throw new IndexOutOfRangeException();
			}

			foreach (DataColumn column in dstColumns)
				rDst[column.ColumnName] = rSrc[column];
			}

		internal static void _StandardSyncCopy(DataRow rDst, DataRow rSrc)
		{
			DataColumnCollection dstColumns = rSrc.Table.Columns;

			if (rDst.Table.Columns.Count != dstColumns.Count)
			{
				throw new IndexOutOfRangeException();
			}

			foreach (DataColumn column in dstColumns)
			{
				if (column.ColumnName == "TARGET_ID")
				{
					rDst[column.ColumnName] = 0;
				}
				else if (column.ColumnName == "SYNC_ACTION")
				{
					rDst[column.ColumnName] = 0;
				}
				else
				{
					rDst[column.ColumnName] = rSrc[column];
				}
			}
		}
	}
}
