/*
 * Holds song rows plus 36 one-character columns split from SONG_ID, filled by FillOwnTable for
 * every row or by UpdateOwnTable for rows in Added state only. FillSongAttTable and
 * UpdateSongAttTable take rows of a separate attribute table and find the matching songs by
 * SONG_ID. _attToSong then copies the attribute values into the song's work columns and derives
 * status and sort columns from them. The Fill methods and UpdateSongAttTable end with
 * AcceptChanges, so derived values do not leave rows marked as edited; UpdateOwnTable does not.
 * The nested Row class gives typed read and write access to the stored columns of one DataRow.
 */
using System.Data;

using System;
using Zalnodor.Music.Analyze;

namespace Zalnodor.Music.Database.DataTables
{
	public class T_SONG_MASTER : InstantDataTable
	{
		/// <summary>
		/// Uses the fixed table name; the protected constructor lets a derived class reuse the same
		/// columns under another name.
		/// </summary>
		public T_SONG_MASTER()
			: this("T_SONG_MASTER")
		{
		}

		/// <summary>
		/// Each column takes a name, optional kind flags and an optional default. CREATED and
		/// MODIFIED get the CurrentTimestampStr delegate rather than a string, so their default is
		/// the local time when it is produced. FILE_CREATE_DATE and several _SOM_, _ZAP_, _ANA_,
		/// _USR_ and _AMG_ columns are written later by _attToSong from attribute rows. The
		/// _SONG_ID_ columns are added after the base constructor, so they follow all of these.
		/// </summary>
		protected T_SONG_MASTER(string tableName)
				: base(tableName,
					new IntColumn("PLAYLIST_NO", ColumnKindType.Work, 0),
					new StrColumn("SONG_ID", ColumnKindType.PrimaryKey),
					new IntColumn("TARGET_ID", 0),
					new StrColumn("MASTER_SONG_ID", ""),
					new StrColumn("IMPORT_FOLDER"),
					new StrColumn("FILE_NAME"),
					new IntColumn("FILE_SIZE"),
					new StrColumn("FILE_CREATE_DATE", ColumnKindType.AllowNull | ColumnKindType.Work, ""), //Work
					new StrColumn("FILE_EXT"),
					new IntColumn("SAMPLE_RATE"),
					new IntColumn("SAMPLE_BIT"),
					new IntColumn("SAMPLE_CH"),
					new IntColumn("DURATION"),
					new StrColumn("ENC_TYPE", ""),
					new BoolColumn("IS_VBR", false),
					new IntColumn("BIT_RATE", 0),
					new StrColumn("SONG_NAME", ""),
					new IntColumn("ALBUM_TRACK", 0),
					new StrColumn("ALBUM_NAME", ""),
					new StrColumn("ARTIST_NAME", ""),
					new StrColumn("GENRE_NAME", ""),
					new StrColumn("YEAR", ""),
					new StrColumn("PUBLISHER", ""),
					new StrColumn("AUTHOR_NAME", ""),
					new StrColumn("COMPOSER_NAME", ""),
					new StrColumn("CONDUCTOR_NAME", ""),
					new StrColumn("WRITER_NAME", ""),
					new StrColumn("DESCRIPTION", ""),
					new BoolColumn("IS_PROTECTED", false),
					new IntColumn("USER_RATING", 0),
					new StrColumn("PICT_ID", ""),
					//FilePlayer-info temporary columns
					new StrColumn("TARGET_FOLDER", ""),

					new StrColumn("CREATED", TableUtilitiy.CurrentTimestampStr),
					new StrColumn("MODIFIED", TableUtilitiy.CurrentTimestampStr),
					new StrColumn("SYNCHRONIZED", ""),
					new IntColumn("SYNC_ACTION", 0),

					new StrColumn("PLAYLIST_ID", ColumnKindType.Work, ""), //Work
					new IntColumn("LISTSONG_ID", ColumnKindType.Work, 0), //Work
					new StrColumn("PLAYLIST_NAME", ColumnKindType.Work, ""), //Work

					new StrColumn("ALBUM_ARTIST_NAME", ""),

					//new columns
					new StrColumn("FILE_DATE"),

					//for JukeBox functions
					new IntColumn("PLAY_STATUS", ColumnKindType.Work, 0), //Work

					//random columns
					new IntColumn("_0", ColumnKindType.Work, 0),
					new IntColumn("_1", ColumnKindType.Work, 1),
					new IntColumn("_2", ColumnKindType.Work, 2),
					new IntColumn("_1001", ColumnKindType.Work, 1001),
					new IntColumn("_1002", ColumnKindType.Work, 1002),
					new IntColumn("_1003", ColumnKindType.Work, 1003),
					new IntColumn("_1004", ColumnKindType.Work, 1004),
					new IntColumn("_3", ColumnKindType.Work, 3),
					//SoundMERGE-Attribute Columns
					new IntColumn("_SOM_X", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_SOM_Y", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_ZAP_S", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_ANA_F", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_NRM_1", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_NRM_2", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_USR_ZAP_S", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_USR_ZAP_T", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_SOM_STAT", ColumnKindType.Work, 2),
					new IntColumn("_SN_ID", ColumnKindType.AllowNull | ColumnKindType.Work),

					//AMG-Attribute Columns
					new IntColumn("_AMG_TRK_STS", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_AMG_TRK_STS_SORT", ColumnKindType.AllowNull | ColumnKindType.Work),
					new StrColumn("_AMG_TRK_ID", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_AMG_ART_STS", ColumnKindType.AllowNull | ColumnKindType.Work),
					new StrColumn("_AMG_ART_ID", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_AMG_ALB_STS", ColumnKindType.AllowNull | ColumnKindType.Work),
					new StrColumn("_AMG_ALB_ID", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_AMG_INF_TRK_STS", ColumnKindType.AllowNull | ColumnKindType.Work),
					new StrColumn("_AMG_INF_TRK_NAM", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_AMG_INF_ART_STS", ColumnKindType.AllowNull | ColumnKindType.Work),
					new StrColumn("_AMG_INF_ART_NAM", ColumnKindType.AllowNull | ColumnKindType.Work),
					new IntColumn("_AMG_INF_ALB_STS", ColumnKindType.AllowNull | ColumnKindType.Work),
					new StrColumn("_AMG_INF_ALB_NAM", ColumnKindType.AllowNull | ColumnKindType.Work))
		{
			// column names
			for (int i = 1; i <= 36; i++)
			{
				// D02 pads to two digits, so i = 7 gives _SONG_ID_07 and the names run from
				// _SONG_ID_01 to _SONG_ID_36, matching the i + 1 naming in _setRandomColumn.
				string s = string.Format("_SONG_ID_{0:D02}", i);
				this.Columns.Add(new StrColumn(s, ColumnKindType.AllowNull | ColumnKindType.Work));
			}
		}

		/// <summary>
		/// Character k (counting from zero) of SONG_ID goes to column _SONG_ID_ k+1 as a
		/// one-character string, e.g. an ID starting "ab" puts "a" in _SONG_ID_01 and "b" in
		/// _SONG_ID_02. SONG_ID must be at least 36 characters long or the indexing throws;
		/// characters past 36 are not copied.
		/// </summary>
		private void _setRandomColumn(DataRow row)
		{
			string song_id = (string)row["SONG_ID"];
			// BeginEdit holds the row's change events and validation until EndEdit, so the 36
			// writes count as one edit.
			row.BeginEdit();
			for (int i = 0; i < 36; i++)
			{
				string cname = string.Format("_SONG_ID_{0:D02}", i + 1);
				row[cname] = song_id[i].ToString();
			}
			row.EndEdit();
		}

		/// <summary>
		/// Fills the character columns of every row. AcceptChanges then marks all rows Unchanged,
		/// so the derived values are not reported as edits and a later UpdateOwnTable only touches
		/// rows added afterwards.
		/// </summary>
		public void FillOwnTable(DataTable table)
		{
			// fill random columns.
			foreach (DataRow row in this.Rows)
			{
				_setRandomColumn(row);
			}
			this.AcceptChanges();
		}

		/// <summary>
		/// Only rows still in Added state get their character columns; accepted rows are Unchanged
		/// and skipped. No AcceptChanges follows, so these rows stay Added.
		/// </summary>
		public void UpdateOwnTable(DataTable table)
		{
			foreach (DataRow row in this.Rows)
			{
				switch (row.RowState)
				{
					case DataRowState.Added:
						_setRandomColumn(row);
						break;
					case DataRowState.Modified:
					case DataRowState.Deleted:
					case DataRowState.Detached:
					case DataRowState.Unchanged:
					case DataRowState.Detached | DataRowState.Unchanged:
					//Ignore
						break;
				} // switch
			} // foreach(DataRow)
		}

		/// <summary>
		/// The target columns are chosen by ATT_ID and then ATT_SUB_ID. iTunes,
		/// LimitProtectedContentID and any other ATT_ID cancel the edit and return with nothing
		/// written. A SoundMERGE or AMG row with an unhandled sub ID still reaches EndEdit but
		/// changes nothing.
		/// </summary>
		private void _attToSong(DataRow row, DataRow rowAtt)
		{
			row.BeginEdit();
			int attID = (int)rowAtt[TableAttribute.ColumnName.ATT_ID];
			switch (attID)
			{
				case (int)TableAttribute.Attribute.SoundMERGE:
					int subID = (int)rowAtt[TableAttribute.ColumnName.ATT_SUB_ID];
					switch (subID)
					{
						case (int)TableAttribute.SoundMERGE.Analyze:
							row["_SOM_X"] = rowAtt[TableAttribute.ColumnName.INT_VALUE1];
							row["_SOM_Y"] = rowAtt[TableAttribute.ColumnName.INT_VALUE2];
							row["_ZAP_S"] = rowAtt[TableAttribute.ColumnName.INT_VALUE3];
							row["_ANA_F"] = rowAtt[TableAttribute.ColumnName.INT_VALUE4];
							// _SOM_STAT and _SN_ID are derived from _ANA_F. Null gives 2 and 0,
							// the value 2 gives 1 and a category taken from _SOM_X, and any other
							// value gives 0 and 0. Example: _ANA_F 2 with _SOM_X 5 gives _SOM_STAT
							// 1 and _SN_ID equal to Conv13To4 of 5.
							if (row.IsNull("_ANA_F"))
							{
								row["_SOM_STAT"] = 2;
								row["_SN_ID"] = 0; //category id
							}
							else
							{
								int v = (int)row["_ANA_F"];
								if (v == 2)
								{
									row["_SOM_STAT"] = 1;
									// _SOM_X is unboxed straight to int, so this branch needs
									// _SOM_X to be non-null or the cast throws.
									row["_SN_ID"] = (int)SoundNavigator.Conv13To4((SoundNavigator.CategoryID)(int)row["_SOM_X"]);
								}
								else
								{
									row["_SOM_STAT"] = 0;
									row["_SN_ID"] = 0; //category id
								}
							}
							break;
						case (int)TableAttribute.SoundMERGE.User_Zap_Direction:
							row["_USR_ZAP_S"] = rowAtt[TableAttribute.ColumnName.INT_VALUE3];
							break;
						case (int)TableAttribute.SoundMERGE.User_Zap_Threshold:
							row["_USR_ZAP_T"] = rowAtt[TableAttribute.ColumnName.INT_VALUE4];
							break;
						default:
							break;
					}
					break;
				case (int)TableAttribute.Attribute.Emotion_Specs:
					int subEmo = (int)rowAtt[TableAttribute.ColumnName.ATT_SUB_ID];
					if (subEmo == 0)
					{
						// Only sub ID 0 of Emotion_Specs is used, and it sets FILE_CREATE_DATE
						// from STR_VALUE1; other sub IDs change nothing.
						row["FILE_CREATE_DATE"] = rowAtt[TableAttribute.ColumnName.STR_VALUE1];
					}
					break;
				case (int)TableAttribute.Attribute.AMG:
					int subAMG = (int)rowAtt[TableAttribute.ColumnName.ATT_SUB_ID];
					if (subAMG == (int)TableAttribute.AMG.Extended)
					{
						// Only the Extended sub ID is copied: three status integers plus the track
						// and album ID strings.
						row["_AMG_TRK_STS"] = rowAtt[TableAttribute.ColumnName.INT_VALUE1];
						row["_AMG_ALB_STS"] = rowAtt[TableAttribute.ColumnName.INT_VALUE2];
						row["_AMG_ART_STS"] = rowAtt[TableAttribute.ColumnName.INT_VALUE3];
						row["_AMG_TRK_ID"] = rowAtt[TableAttribute.ColumnName.STR_VALUE1];
						row["_AMG_ALB_ID"] = rowAtt[TableAttribute.ColumnName.STR_VALUE4];
						row["_AMG_ALB_ID"] = rowAtt[TableAttribute.ColumnName.STR_VALUE4];

						// Collapses the track status into a sort key. -2, -1, 3 and 4 give -1,
						// while 0 and 1 give 0. A status of 2 gives 2 when the artist and album
						// statuses are both 2, 0 when both are 0, and 1 otherwise, e.g. track 2,
						// artist 2, album 0 gives 1. Any other track status leaves the sort column
						// as it was. The casts need all three status columns to be non-null.
						switch ((int)row["_AMG_TRK_STS"])
						{
							case -2:
							case -1:
							case 3:
							case 4:
								row["_AMG_TRK_STS_SORT"] = -1;
								break;
							case 0:
							case 1:
								row["_AMG_TRK_STS_SORT"] = 0;
								break;
							case 2:
								if (((int)row["_AMG_ART_STS"] == 2) && ((int)row["_AMG_ALB_STS"] == 2))
								{
									row["_AMG_TRK_STS_SORT"] = 2;
								}
								else if (((int)row["_AMG_ART_STS"] == 0) && ((int)row["_AMG_ALB_STS"] == 0))
								{
									row["_AMG_TRK_STS_SORT"] = 0;
								}
								else
								{
									row["_AMG_TRK_STS_SORT"] = 1;
								}
								break;
						} // switch_TRK_STS
					}
					break;
				case (int)TableAttribute.Attribute.iTunes:
				case (int)TableAttribute.Attribute.LimitProtectedContentID:
				default:
					// CancelEdit drops the edit opened at the top, so the row keeps its previous
					// values.
					row.CancelEdit();
					return;
			}
			row.EndEdit();
		}

		/// <summary>
		/// Returns every row whose SONG_ID equals the given ID, using a DataTable.Select filter.
		/// dbEsc doubles single quotes inside the value, e.g. a'b becomes 'a''b' in the filter. An
		/// empty array means no match.
		/// </summary>
		private DataRow[] findSongFromID(string songID)
		{
			string filter = string.Format("{0}='{1}'",
				TableMusicData.ColumnName.SONG_ID,
				TableUtilitiy.dbEsc(songID, false));
			return this.Select(filter);
		}

		/// <summary>
		/// Each attribute row is applied to the first song with the same SONG_ID, and attribute
		/// rows with no matching song are skipped. AcceptChanges then marks the song rows Unchanged
		/// so the copied values are not reported as edits.
		/// </summary>
		public void FillSongAttTable(DataTable table)
		{
			foreach (DataRow rowAtt in table.Rows)
			{
				DataRow[] arrSong = this.findSongFromID((string)rowAtt[TableAttribute.ColumnName.SONG_ID]);
				if (0 < arrSong.Length)
				{
					DataRow rowSong = arrSong[0];
					this._attToSong(rowSong, rowAtt);
				}
			}
			this.AcceptChanges();
		}

		public void UpdateSongAttTable(DataTable table)
		{
			foreach (DataRow rowAtt in table.Rows)
			{
				// Index 0 holds the SONG_ID the attribute belonged to before the change and index
				// 1 the one it belongs to now. An empty string means there is no song on that
				// side.
				string[] songID = new string[2] { string.Empty, string.Empty };

				// Added rows have only a current version and Deleted rows only an original one,
				// which is why each state reads the version it has. Detached and Unchanged rows
				// need no work and skip to the next attribute row.
				switch (rowAtt.RowState)
				{
					case DataRowState.Added:
						songID[1] = (string)rowAtt[TableAttribute.ColumnName.SONG_ID];
						break;
					case DataRowState.Modified:
						songID[0] = (string)rowAtt[TableAttribute.ColumnName.SONG_ID, DataRowVersion.Original];
						songID[1] = (string)rowAtt[TableAttribute.ColumnName.SONG_ID];
						break;
					case DataRowState.Deleted:
						songID[0] = (string)rowAtt[TableAttribute.ColumnName.SONG_ID, DataRowVersion.Original];
						break;
					case DataRowState.Detached:
					case DataRowState.Unchanged:
					case DataRowState.Detached | DataRowState.Unchanged:
						continue;
				}
				// When the attribute moved to another song, or was added or deleted, the old song
				// is reset first and then the new song receives the current values.
				if (songID[0] != songID[1])
				{
					if (string.IsNullOrEmpty(songID[0]) == false)
					{
						string id = songID[0];
						DataRow[] foundRow = this.findSongFromID(id);
						if (0 < foundRow.Length)
						{
							// The reset row comes from NewRow and is never added to the table. It
							// carries the old SONG_ID, ATT_ID and ATT_SUB_ID, while each value
							// column keeps the attribute table's defaults. _attToSong therefore
							// writes those defaults over the old song's columns, not the old
							// values.
							DataRow copyRow = table.NewRow();
							copyRow[TableAttribute.ColumnName.SONG_ID] = id;
							copyRow[TableAttribute.ColumnName.ATT_ID] = rowAtt[TableAttribute.ColumnName.ATT_ID, DataRowVersion.Original];
							copyRow[TableAttribute.ColumnName.ATT_SUB_ID] = rowAtt[TableAttribute.ColumnName.ATT_SUB_ID, DataRowVersion.Original];
							foreach (DataRow rowSong in foundRow)
							{
								this._attToSong(rowSong, copyRow);
							}
						}
					}
					if (string.IsNullOrEmpty(songID[1]) == false)
					{
						string id = songID[1];
						DataRow[] foundRow = this.findSongFromID(id);
						if (0 < foundRow.Length)
						{
							foreach (DataRow rowSong in foundRow)
							{
								this._attToSong(rowSong, rowAtt);
							}
						}
					}
				}
				else
				{
					// When the song is the same before and after, the current values are simply
					// reapplied to every matching song row.
					if (string.IsNullOrEmpty(songID[1]) == false)
					{
						string id = songID[1];
						DataRow[] foundRow = this.findSongFromID(id);
						if (0 < foundRow.Length)
						{
							foreach (DataRow rowSong in foundRow)
							{
								this._attToSong(rowSong, rowAtt);
							}
						}
					}
				}
			}

			// AcceptChanges marks every song row Unchanged, so rows left Added by UpdateOwnTable
			// also stop being Added here.
			this.AcceptChanges();
		}

		/// <summary>
		/// Wraps one DataRow without copying it, so every setter writes straight into that row.
		/// Getters cast the stored object directly, so a DBNull value throws InvalidCastException.
		/// PLAYLIST_NO, FILE_CREATE_DATE, the work columns and the derived columns have no property
		/// here.
		/// </summary>
		public class Row
		{
			private DataRow row;

			public Row(DataRow row)
			{
				this.row = row;
			}

			public string SONG_ID { get { return (string)row["SONG_ID"]; } set { row["SONG_ID"] = value; } }
			public int TARGET_ID { get { return (int)row["TARGET_ID"]; } set { row["TARGET_ID"] = value; } }
			public string MASTER_SONG_ID { get { return (string)row["MASTER_SONG_ID"]; } set { row["MASTER_SONG_ID"] = value; } }
			public string IMPORT_FOLDER { get { return (string)row["IMPORT_FOLDER"]; } set { row["IMPORT_FOLDER"] = value; } }
			public string FILE_NAME { get { return (string)row["FILE_NAME"]; } set { row["FILE_NAME"] = value; } }
			public int FILE_SIZE { get { return (int)row["FILE_SIZE"]; } set { row["FILE_SIZE"] = value; } }
			public string FILE_DATE { get { return (string)row["FILE_DATE"]; } set { row["FILE_DATE"] = value; } }
			public string FILE_EXT { get { return (string)row["FILE_EXT"]; } set { row["FILE_EXT"] = value; } }
			public int SAMPLE_RATE { get { return (int)row["SAMPLE_RATE"]; } set { row["SAMPLE_RATE"] = value; } }
			public int SAMPLE_BIT { get { return (int)row["SAMPLE_BIT"]; } set { row["SAMPLE_BIT"] = value; } }
			public int SAMPLE_CH { get { return (int)row["SAMPLE_CH"]; } set { row["SAMPLE_CH"] = value; } }
			public int DURATION { get { return (int)row["DURATION"]; } set { row["DURATION"] = value; } }
			public string ENC_TYPE { get { return (string)row["ENC_TYPE"]; } set { row["ENC_TYPE"] = value; } }
			public bool IS_VBR { get { return (bool)row["IS_VBR"]; } set { row["IS_VBR"] = value; } }
			public int BIT_RATE { get { return (int)row["BIT_RATE"]; } set { row["BIT_RATE"] = value; } }
			public string SONG_NAME { get { return (string)row["SONG_NAME"]; } set { row["SONG_NAME"] = value; } }
			public int ALBUM_TRACK { get { return (int)row["ALBUM_TRACK"]; } set { row["ALBUM_TRACK"] = value; } }
			public string ALBUM_NAME { get { return (string)row["ALBUM_NAME"]; } set { row["ALBUM_NAME"] = value; } }
			public string ARTIST_NAME { get { return (string)row["ARTIST_NAME"]; } set { row["ARTIST_NAME"] = value; } }
			public string GENRE_NAME { get { return (string)row["GENRE_NAME"]; } set { row["GENRE_NAME"] = value; } }
			public string YEAR { get { return (string)row["YEAR"]; } set { row["YEAR"] = value; } }
			public string PUBLISHER { get { return (string)row["PUBLISHER"]; } set { row["PUBLISHER"] = value; } }
			public string AUTHOR_NAME { get { return (string)row["AUTHOR_NAME"]; } set { row["AUTHOR_NAME"] = value; } }
			public string COMPOSER_NAME { get { return (string)row["COMPOSER_NAME"]; } set { row["COMPOSER_NAME"] = value; } }
			public string CONDUCTOR_NAME { get { return (string)row["CONDUCTOR_NAME"]; } set { row["CONDUCTOR_NAME"] = value; } }
			public string WRITER_NAME { get { return (string)row["WRITER_NAME"]; } set { row["WRITER_NAME"] = value; } }
			public string DESCRIPTION { get { return (string)row["DESCRIPTION"]; } set { row["DESCRIPTION"] = value; } }
			public bool IS_PROTECTED { get { return (bool)row["IS_PROTECTED"]; } set { row["IS_PROTECTED"] = value; } }
			public int USER_RATING { get { return (int)row["USER_RATING"]; } set { row["USER_RATING"] = value; } }
			public string PICT_ID { get { return (string)row["PICT_ID"]; } set { row["PICT_ID"] = value; } }
			public string TARGET_FOLDER { get { return (string)row["TARGET_FOLDER"]; } set { row["TARGET_FOLDER"] = value; } }
			public string CREATED { get { return (string)row["CREATED"]; } set { row["CREATED"] = value; } }
			public string MODIFIED { get { return (string)row["MODIFIED"]; } set { row["MODIFIED"] = value; } }
			public string SYNCHRONIZED { get { return (string)row["SYNCHRONIZED"]; } set { row["SYNCHRONIZED"] = value; } }
			public int SYNC_ACTION { get { return (int)row["SYNC_ACTION"]; } set { row["SYNC_ACTION"] = value; } }
			public string ALBUM_ARTIST_NAME { get { return (string)row["ALBUM_ARTIST_NAME"]; } set { row["ALBUM_ARTIST_NAME"] = value; } }
		}
	}
}
