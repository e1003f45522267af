/*
 * Keeps a music library database in memory as an ADO.NET DataSet and writes changes back through
 * table accessors that share one connection. OpenDatabase checks the schema version record, fills
 * every table and builds the device dictionary; later calls edit rows in those DataTables and push
 * them out with each accessor's Update, usually inside a transaction from BeginTrans. Public
 * methods wrap their work in using(Lock()), and the helpers they call take Lock() again on the
 * same path. Songs sit in T_SONG_MASTER with attributes in T_SONGATT, playlists in T_PLAYLIST,
 * T_PLAYLIST_SONG and T_PLAYLISTATT, and artwork in T_PICT, which is named from songs and from
 * T_PICT_LIST. Snapshot selection copies fixed, device, plain and smart playlist rows into a
 * SongSnapshotTable, and playlist export and artwork reads are built on that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Drawing;

using System.Data;
using System.Data.Common;

using AMG.Lasso;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using System.IO;

namespace Zalnodor.Music.Database
{
    using Properties;

    using S = String;
    using Di = Dictionary<int, int>;
    using DiS = Dictionary<int, String>;
    using DiDt = Dictionary<int, DateTime>;
    using LsStr = List<string>;
    using Si = SortedSet<int>;

    /// <summary>
    /// Implements the master database and snapshot selection over one DataSet. The instance owns a
    /// single DbConnection in _conn, which OpenDatabase hands to the table accessors and
    /// CloseDatabase disposes, plus cached sorted DataViews that are built on first use and kept
    /// for the life of the object.
    /// </summary>
    public class MasterDBObject3
        : IMasterDatabase2, IDisposable, ISongSnapshotSelector
    {
        /// <summary>
        /// Factory that hands out a new instance through its interface; the constructor is
        /// protected, so code outside the class hierarchy creates instances here.
        /// </summary>
        public static IMasterDatabase2 Create()
        {
            return new MasterDBObject3();
        }


        /// <summary>
        /// Schema version string that CreateDatabase writes into the version record and
        /// OpenDatabase compares exactly; a file holding any other string, even one differing only
        /// in its last part, is rejected as InvalidSchema.
        /// </summary>
        private const string _CurrentSchemaVersion = "4.0.1";
        /// <summary>
        /// Lock object used only by BeginTrans. It is separate from the instance that Lock() uses,
        /// so BeginTrans and BeginTrans2 guard different objects.
        /// </summary>
        private object oTransLock = new object();


        /// <summary>
        /// Path of the opened file, used in exception messages; empty while no database is open,
        /// and reset to empty by CloseDatabase.
        /// </summary>
        protected string _databasePath = "";
        /// <summary>
        /// Connection shared by all table accessors; null while no database is open. OpenDatabase
        /// creates it (disposing any earlier one first), and CloseDatabase disposes and nulls it.
        /// </summary>
        protected DbConnection _conn;
        protected DbTransaction _trans;

        /// <summary>
        /// Thread that last completed OpenDatabase.
        /// </summary>
        private Thread __tOpenedThread = null;

        /// <summary>
        /// Lazily created sorted views cached for Find lookups: the song master view is sorted by
        /// SONG_ID, the song attribute view by SONG_ID, the playlist attribute view by PLAYLIST_ID
        /// and the info view by ATT_ID, ATT_SUB_ID, KEY. Each is built once by its getter and
        /// reused, so code that changes its Sort breaks every Find that relies on it.
        /// </summary>
        protected DataView _view_T_SONG_MASTER;
        protected DataView _view_T_SONG_TARGET;
        protected DataView _view_T_SONGATT;
        protected DataView _view_T_PLAYLISTATT;
        protected DataView _view_T_INFO;

        /// <summary>
        /// Device dictionary built from T_TARGET by ReadDevices after open and after each device
        /// add, update or delete; each rebuild assigns a new object rather than changing the old
        /// one.
        /// </summary>
        protected ITargetDictionary _targetDevices = new TargetDictionary();


        /// <summary>
        /// One accessor per table. Each wraps a typed DataTable exposed as Table, which the
        /// constructor adds to _dataSet; Connection is set in OpenDatabase, Fill loads rows and
        /// Update writes pending changes.
        /// </summary>
        public TableAccessor<Database.DataTables.T_TARGET> T_TARGET
            = new TableAccessor<Database.DataTables.T_TARGET>();
        public TableAccessor<Database.DataTables.T_SONG_MASTER> _T_SONG_MASTER
            = new TableAccessor<Database.DataTables.T_SONG_MASTER>();
        public TableAccessor<Database.DataTables.T_SONGATT> T_SONGATT
            = new TableAccessor<Database.DataTables.T_SONGATT>();
        public TableAccessor<Database.DataTables.T_PLAYLIST> T_PLAYLIST
            = new TableAccessor<Database.DataTables.T_PLAYLIST>();
        public TableAccessor<Database.DataTables.T_PLAYLIST_SONG> T_PLAYLIST_SONG
            = new TableAccessor<Database.DataTables.T_PLAYLIST_SONG>();
        public TableAccessor<Database.DataTables.T_PICT> T_PICT
            = new TableAccessor<Database.DataTables.T_PICT>();
        public TableAccessor<Database.DataTables.T_WATCHFOLDER> T_WATCHFOLDER
            = new TableAccessor<Database.DataTables.T_WATCHFOLDER>();
        public TableAccessor<Database.DataTables.T_DBATT> T_DBATT
            = new TableAccessor<Database.DataTables.T_DBATT>();
        public TableAccessor<Database.DataTables.T_PLAYLISTATT> T_PLAYLISTATT
            = new TableAccessor<Database.DataTables.T_PLAYLISTATT>();
        public TableAccessor<Database.DataTables.T_INFO> T_INFO
            = new TableAccessor<Database.DataTables.T_INFO>();
        public TableAccessor<Database.DataTables.T_PICT_LIST> T_PICT_LIST
            = new TableAccessor<Database.DataTables.T_PICT_LIST>();

        /// <summary>
        /// DataSet holding all eleven tables, so that the relations added in the constructor can
        /// link columns across them.
        /// </summary>
        public DataSet _dataSet = new DataSet();


        /// <summary>
        /// Registers every table in _dataSet, attaches the song master fill and update handlers,
        /// and adds three relations. Each relation is added with the last argument false, so no
        /// constraints are created and child rows may exist without a parent row.
        /// </summary>
        protected MasterDBObject3()
        {
            _dataSet.Tables.Add(T_TARGET.Table);
            _dataSet.Tables.Add(_T_SONG_MASTER.Table);
            _dataSet.Tables.Add(T_SONGATT.Table);
            _dataSet.Tables.Add(T_PLAYLIST.Table);
            _dataSet.Tables.Add(T_PLAYLIST_SONG.Table);
            _dataSet.Tables.Add(T_PICT.Table);
            _dataSet.Tables.Add(T_WATCHFOLDER.Table);
            _dataSet.Tables.Add(T_DBATT.Table);
            _dataSet.Tables.Add(T_PLAYLISTATT.Table);
            _dataSet.Tables.Add(T_INFO.Table);
            _dataSet.Tables.Add(T_PICT_LIST.Table);

            _ = _T_SONG_MASTER.Table;
            _ = T_SONGATT.Table;
            _ = T_INFO.Table;

            // Fill and update events of T_SONGATT are routed to methods on the song master table,
            // as are its own, so the master table is told both when its own rows load or are
            // written and when attribute rows load or are written.
            _T_SONG_MASTER.OnAfterFill += _T_SONG_MASTER.Table.FillOwnTable;
            _T_SONG_MASTER.OnBeforeUpdate += _T_SONG_MASTER.Table.UpdateOwnTable;
            T_SONGATT.OnAfterFill += _T_SONG_MASTER.Table.FillSongAttTable;
            T_SONGATT.OnBeforeUpdate += _T_SONG_MASTER.Table.UpdateSongAttTable;

            // R_PLAYLIST links a playlist row to its song entry rows through the pair TARGET_ID
            // and PLAYLIST_ID.
            _dataSet.Relations.Add(
                "R_PLAYLIST",
                new DataColumn[] {
                    T_PLAYLIST.Table.Columns["TARGET_ID"],
                    T_PLAYLIST.Table.Columns["PLAYLIST_ID"],
                },
                new DataColumn[] {
                    T_PLAYLIST_SONG.Table.Columns["TARGET_ID"],
                    T_PLAYLIST_SONG.Table.Columns["PLAYLIST_ID"],
                },
                false
            );
            // R_PLAYLIST_SONG links each playlist entry to the song master row with the same
            // SONG_ID.
            _dataSet.Relations.Add(
                "R_PLAYLIST_SONG",
                new DataColumn[] {
                    _T_SONG_MASTER.Table.Columns["SONG_ID"],
                },
                new DataColumn[] {
                    T_PLAYLIST_SONG.Table.Columns["SONG_ID"],
                },
                false
            );
            // R_DYN_PLAYLIST matches a playlist row to the attribute row whose PLAYLIST_ID, ATT_ID
            // and ATT_SUB_ID equal its PLAYLIST_ID, _2002 and _1 columns; TARGET_ID is not part of
            // the key.
            _dataSet.Relations.Add(
               "R_DYN_PLAYLIST",
               new DataColumn[] {
                   T_PLAYLIST.Table.Columns["PLAYLIST_ID"],
                   T_PLAYLIST.Table.Columns["_2002"],
                   T_PLAYLIST.Table.Columns["_1"],
               },
               new DataColumn[] {
                    T_PLAYLISTATT.Table.Columns["PLAYLIST_ID"],
                    T_PLAYLISTATT.Table.Columns["ATT_ID"],
                    T_PLAYLISTATT.Table.Columns["ATT_SUB_ID"],
                },
               false
           );
        }


        /// <summary>
        /// Closes under the instance lock. CloseDatabase only resets connection state, so the
        /// object can be opened again afterwards.
        /// </summary>
        public void Dispose()
        {
            // DB接続
            using (this.Lock())
            {
                CloseDatabase();
            }
        }

        /// <summary>
        /// Takes a LockMe on oTransLock and hands it to the new transaction object, which owns it
        /// from then on. If construction throws, the lock object is disposed here, since no
        /// transaction took it, and the exception is rethrown.
        /// </summary>
        public virtual IDbTransaction BeginTrans()
        {
            // Created before the try so the catch below can reach it when the transaction
            // constructor throws.
            var disposer = new LockMe(oTransLock, "DBTransaction");
            try
            {
                return new AutoOpenCloseTransaction3(this, disposer, _conn);
            }
            catch (Exception)
            {
                // Only reached when the constructor threw, so the disposer was not handed over.
                if (disposer != null)
                {
                    disposer.Dispose();
                    disposer = null;
                }
                throw;
            }
        }
        /// <summary>
        /// Same shape as BeginTrans but holds the instance lock from Lock() instead of oTransLock;
        /// the lock is wrapped in an InstantDisposer whose action disposes it, and that wrapper is
        /// given to the transaction.
        /// </summary>
        public virtual IDbTransaction BeginTrans2()
        {
            IDisposable disposer = null;
            IDisposable oCoreLock = null;
            try
            {
                oCoreLock = this.Lock();
                // The wrapper captures oCoreLock, so disposing the wrapper disposes the core lock.
                disposer = new InstantDisposer(
                    () => oCoreLock.Dispose());
                return new AutoOpenCloseTransaction3(this, disposer, _conn);
            }
            catch (Exception)
            {
                // On failure, dispose the wrapper if it exists and otherwise the bare lock, so the
                // core lock is disposed exactly once whichever step threw.
                if (disposer != null)
                {
                    disposer.Dispose();
                    disposer = null;
                }
                else if (oCoreLock != null)
                {
                    oCoreLock.Dispose();
                    oCoreLock = null;
                }
                throw;
            }
        }

        /// <summary>
        /// Detaches the accessors from the connection, disposes it and clears the path. Returns at
        /// once when nothing is open, so calling it twice in a row does nothing the second time.
        /// Rows already loaded in the DataTables are kept.
        /// </summary>
        public virtual void CloseDatabase()
        {
            // DB明け渡し
            using (this.Lock())
            {
                // Nothing open: no accessor is touched and the path stays as it is.
                if (_conn == null)
                {
                    return;
                }

                // Connections are cleared on the accessors before the connection object is
                // disposed.
                this.T_TARGET.Connection = null;
                this._T_SONG_MASTER.Connection = null;
                this.T_SONGATT.Connection = null;
                this.T_PLAYLIST.Connection = null;
                this.T_PLAYLIST_SONG.Connection = null;
                this.T_PICT.Connection = null;
                this.T_WATCHFOLDER.Connection = null;
                this.T_DBATT.Connection = null;
                this.T_INFO.Connection = null;

                if (_conn != null)
                {
                    _conn.Dispose();
                }
                _conn = null;
                _databasePath = "";
            }
        }
        /// <summary>
        /// Builds a fresh database file: an existing file at path is deleted first, then a new
        /// connection runs the create script and writes the schema version record. It uses its own
        /// local connection, so _conn is untouched and the new file is not opened; call
        /// OpenDatabase afterwards.
        /// </summary>
        public virtual void CreateDatabase(String path)
        {
            using (this.Lock())
            {
                // 既存のファイル削除
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);

                // DB接続
                using (var conn = TableUtilitiy.CreateNewConnection(path))
                {
                    conn.Open();
                    // DB作成
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        // The whole create script from the resources runs as a single command.
                        cmd.CommandText = Properties.Resources.CreateStatement;
                        cmd.ExecuteNonQuery();

                        // スキーマバージョン設定
                        cmd.CommandText = String.Format(Resources.SetVersionSQLFmt, _CurrentSchemaVersion);
                        // SetVersionSQLFmt receives _CurrentSchemaVersion as {0}, producing the
                        // record that OpenDatabase reads back.
                        cmd.ExecuteNonQuery();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Every public operation wraps its work in this, and helpers called from those operations
        /// take it again, so the lock is requested repeatedly on one call path.
        /// </summary>
        public virtual IDisposable Lock()
        {
            return new LockMe(this, "DBLock");
        }
        /// <summary>
        /// Uses the same object and tag as Lock, through LockMe.TryLock.
        /// </summary>
        public IDisposable TryLock()
        {
            return LockMe.TryLock(this, "DBLock");
        }

        /// <summary>
        /// Order matters: the file must exist, T_DBATT must exist and hold the record ATT_ID=1,
        /// ATT_SUB_ID=1 with STR_VALUE1 equal to _CurrentSchemaVersion, and only then are the other
        /// tables filled. On a check failure the exception leaves _conn and _databasePath set to
        /// the new file and T_DBATT filled, while the other tables keep their previous rows.
        /// </summary>
        public virtual void OpenDatabase(String path)
        {
            using (Lock())
            {
                if(!System.IO.File.Exists(path))
                {
                    throw new MusicDatabaseException(
                        path,
                        MusicDatabaseException.ErrorType.FileNotFound);
                }
                // A previously open connection is disposed before the new one is created;
                // accessors keep pointing at the old object until they are reassigned below.
                if(_conn != null) {
                    _conn.Dispose();
                    _conn = null;
                    _databasePath = "";
                }

                // The path is stored as soon as the connection exists, so exceptions raised by the
                // checks below can report it.
                _conn = TableUtilitiy.CreateNewConnection(path);
                _databasePath = path;

                // T_DBATT is checked first because it carries the schema version record.
                if (!TableUtilitiy.TableExists(_conn,"T_DBATT"))
                {
                    throw new MusicDatabaseException(
                        path,
                        MusicDatabaseException.ErrorType.InvalidSchema,
                        "T_DBATT not found.");
                }

                // T_DBATT is the only table filled before the version check passes.
                T_DBATT.Connection = _conn;
                T_DBATT.Fill();
                // Narrows the shared DefaultView to the single version record.
                T_DBATT.Table.DefaultView.RowFilter =
                    "ATT_ID=1 and ATT_SUB_ID=1";
                try
                {
                    if (T_DBATT.Table.DefaultView.Count < 1)
                    {
                        throw new MusicDatabaseException(
                            path,
                            MusicDatabaseException.ErrorType.InvalidSchema,
                            "Schema version record not found.");
                    }
                    // Exact string comparison: a file holding "4.0.0" here is rejected, as is any
                    // value with different spacing or case.
                    if ((String)T_DBATT.Table.DefaultView[0]["STR_VALUE1"] != _CurrentSchemaVersion)
                    {
                        throw new MusicDatabaseException(
                            path,
                            MusicDatabaseException.ErrorType.InvalidSchema,
                            "Invalid Schema Version");
                    }
                }
                finally
                {
                    // Clears the filter whether or not a check threw, so later users of T_DBATT's
                    // DefaultView see every row.
                    T_DBATT.Table.DefaultView.RowFilter = "";
                }

                // Each accessor gets the connection and is then filled; the song master and song
                // attribute fills raise the handlers attached in the constructor.
                T_TARGET.Connection = _conn;
                T_TARGET.Fill();
                _T_SONG_MASTER.Connection = _conn;
                _T_SONG_MASTER.Fill();
                T_SONGATT.Connection = _conn;
                T_SONGATT.Fill();
                T_PLAYLIST.Connection = _conn;
                T_PLAYLIST.Fill();
                T_PLAYLIST_SONG.Connection = _conn;
                T_PLAYLIST_SONG.Fill();
                T_PICT.Connection = _conn;
                T_PICT.Fill();
                T_WATCHFOLDER.Connection = _conn;
                T_WATCHFOLDER.Fill();
                T_PLAYLISTATT.Connection = _conn;
                T_PLAYLISTATT.Fill();
                T_INFO.Connection = _conn;
                T_INFO.Fill();
                T_PICT_LIST.Connection = _conn;
                T_PICT_LIST.Fill();

                // For any file whose name, compared in lowercase, is not musiclib.db, four smart
                // playlists with fixed IDs are added to the in-memory tables on every open. Both
                // rows are marked Unchanged by AcceptChanges, so they do not count as pending
                // inserts when the accessors are next updated.
                if (Path.GetFileName(path).ToLower() != "musiclib.db")
                {
                    var playlistTable = T_PLAYLIST.Table;
                    var playlistAttTable = T_PLAYLISTATT.Table;

                    // One template reused for all four playlists: a single rule testing
                    // AnalyzedResult for equality with a value, no sort, no limit, auto update on;
                    // only Rules[0].Value changes inside the loop.
                    var robjSmartPlaylistProperty = new SmartPlaylistProperty();
                    robjSmartPlaylistProperty.Rules.Add(new SmartPlaylistRuleRecord());
                    robjSmartPlaylistProperty.SortOrder = SmartPlaylistSortOrderType.None;
                    robjSmartPlaylistProperty.ExceedLimit = false;
                    robjSmartPlaylistProperty.LimitType = SmartPlaylistLimitType.None;
                    robjSmartPlaylistProperty.LimitValue = 0;
                    robjSmartPlaylistProperty.AutoUpdate = true;
                    robjSmartPlaylistProperty.Rules[0].UseCondition = true;
                    robjSmartPlaylistProperty.Rules[0].Target = SmartPlaylistTarget.AnalyzedResult;
                    robjSmartPlaylistProperty.Rules[0].Operator = SmartPlaylistOperatorType.Equal;

                    // Three parallel arrays read with one index: rule value, fixed playlist ID and
                    // display name, e.g. index 0 pairs SOLBETOR_Soft, the first ID and
                    // String_Keyword_Soft.
                    var objKeys = new[]
                    {
                        SmartPlaylistSelectableValue.SOLBETOR_Soft.ToString(),
                        SmartPlaylistSelectableValue.SOLBETOR_Standard.ToString(),
                        SmartPlaylistSelectableValue.SOLBETOR_Urban.ToString(),
                        SmartPlaylistSelectableValue.SOLBETOR_Powerful.ToString(),
                    };
                    var objPlaylistValue = new[]
                    {
                        "6b543020-c34a-4a22-9b5e-1bb1accc5379",
                        "ecd56503-4fab-4263-9772-8928fcdcf71c",
                        "2814e8da-0cd1-4187-a24b-43c71f545a20",
                        "41232664-06ea-4e98-9a95-9bdf20a96821",
                    };
                    var kPlaylistName = new[]
                    {
                        Resources.String_Keyword_Soft,
                        Resources.String_Keyword_Standard,
                        Resources.String_Keyword_Urban,
                        Resources.String_Keyword_Powerful,
                    };
                    // Each pass adds one T_PLAYLIST row and one T_PLAYLISTATT row that share the
                    // same PLAYLIST_ID.
                    for (int i = 0; i < objPlaylistValue.Length; i++)
                    {
                        var strValue = objPlaylistValue[i];
                        var strName = kPlaylistName[i];
                        var strKey = objKeys[i];

                        var newRow = playlistTable.NewRow();
                        // TARGET_ID 0 is the same ID that AddSong_NoEvent requires for library
                        // songs, and selectSnapshot_Core treats target 0 as the library.
                        newRow["TARGET_ID"] = 0;
                        newRow["PLAYLIST_ID"] = strValue;
                        newRow["PLAYLIST_NAME"] = strName;
                        newRow["SYNC_ACTION"] = 0;
                        newRow["CREATED"] = newRow["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                        newRow["SYNCHRONIZED"] = string.Empty;
                        playlistTable.Rows.Add(newRow);
                        // Accepted immediately, so the row is Unchanged rather than Added.
                        newRow.AcceptChanges();

                        // The template is serialized after this playlist's value is set, so each
                        // attribute row holds its own rule text.
                        robjSmartPlaylistProperty.Rules[0].Value = strKey;  //ルール0の値を設定。
                        string value = SmartPlaylistFunction.ToString(robjSmartPlaylistProperty);
                        newRow = playlistAttTable.NewRow();
                        newRow["TARGET_ID"] = 0;
                        newRow["PLAYLIST_ID"] = strValue;
                        // Attribute 2002/1 with INT_VALUE1 1 and the serialized rule in
                        // STR_VALUE1.
                        newRow["ATT_ID"] = 2002;
                        newRow["ATT_SUB_ID"] = 1;
                        newRow["INT_VALUE1"] = 1;
                        newRow["STR_VALUE1"] = value;
                        newRow["CREATED"] = newRow["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                        playlistAttTable.Rows.Add(newRow);
                        newRow.AcceptChanges();
                    }
                }

                // ユニークなExpressionを用意しておく
                T_PLAYLIST_SONG.TableDirect.SetAllExpression();
                // Expressions are set on T_PLAYLIST_SONG and T_PLAYLIST only after every table is
                // filled; other methods clear them around bulk edits and set them again
                // afterwards.
                T_PLAYLIST.TableDirect.SetAllExpression();

                // テーブルに読み込んだデータからデバイスリストを作成
                _targetDevices = this.ReadDevices();

                this.__tOpenedThread = Thread.CurrentThread;
            }
        }

        /// <summary>
        /// Runs VACUUM on the shared connection, opening it for the command and closing it again;
        /// the in-memory tables are not refilled. With no database open, _conn is null and
        /// CreateCommand throws NullReferenceException.
        /// </summary>
        public void Vacuum()
        {
            using(Lock())
            using(DbCommand cmd = _conn.CreateCommand()){
                cmd.Connection = this._conn;
                cmd.CommandText = "VACUUM;";
                bool openedHere=false;
                // The connection is opened here for the single command and closed right after it.
                _conn.Open();
                openedHere = true;
                cmd.ExecuteNonQuery();
                if(openedHere){
                    _conn.Close();
                }
            }
        }

        /// <summary>
        /// Rejects a device whose managed target folder is already registered, inserts one T_TARGET
        /// row, writes it, rebuilds _targetDevices from the table and commits. TARGET_CLASS stores
        /// the device's type name so ReadDevices can recreate the object from the row.
        /// </summary>
        public virtual void AddDevice(ITargetDevice device)
        {
            using (Lock())
            using (var trans = BeginTrans())
            {
                DataTable tgtTable = T_TARGET.Table;
                DataView vwTgt = tgtTable.DefaultView;

                // The using block brackets the Sort and RowFilter changes made to T_TARGET's
                // shared DefaultView.
                using (TableUtilitiy.SaveViewParam(vwTgt))
                {
                    vwTgt.Sort = "TARGET_ID";

                    // 登録済みチェック
                    vwTgt.RowFilter = String.Format("{0}='{1}'"
						, "TARGET_FOLDER"
						, TableUtilitiy.dbEsc(device.TargetFolder.ManagedPath,false));
                    // A count above zero means the folder is already taken; the message quotes
                    // TargetFolder itself rather than its escaped form.
                    if (0 < vwTgt.Count)
                    {
                        throw new MusicRecordException(
                            this._databasePath,
                            tgtTable.TableName,
                            MusicRecordException.ErrorType.RecordExists,
                            String.Format("{0}='{1}' always exists.",
                                "TARGET_FOLDER", device.TargetFolder));
                    }
                    // レコード作成
                    vwTgt.RowFilter = "";
                    // レコード登録
                    String datetime = TableUtilitiy.CurrentDateTimeStr();
                    // A new DataRow gets every column here; CREATED and MODIFIED share one
                    // timestamp taken just before.
                    var iRow = tgtTable.NewRow();
                    // IDs and kinds are stored as int; ReadDevices casts back through (uint)(int),
                    // and in the default unchecked context a value above int.MaxValue round-trips
                    // by bit pattern, e.g. 4294967295 is stored as -1 and read back as 4294967295.
                    iRow["TARGET_ID"] = (int)device.TargetID;
                    iRow["TARGET_KIND"] = (int)device.TargetKind;
                    iRow["TARGET_FOLDER"] = device.TargetFolder.ManagedPath;
                    iRow["ICON_IMAGE"] = device.Icon.Bytes;
                    iRow["TARGET_NAME"] = device.TargetName;
                    iRow["TARGET_SIZE"] = device.TargetSize;
                    iRow["TARGET_PLAYER"] = device.TargetPlayer;
                    // Assembly-qualified name such as "Ns.Dev, AsmName, ..."; ReadDevices keeps
                    // only the part before the first comma.
                    iRow["TARGET_CLASS"] = device.GetType().AssemblyQualifiedName;
                    iRow["EXTEND_PROPERTY"] = device.ExtendProperty;
                    iRow["CREATED"] = datetime;
                    iRow["MODIFIED"] = datetime;
                    tgtTable.Rows.Add(iRow);

                    // The row is written before ReadDevices runs and before Commit; a throw
                    // anywhere above skips Commit.
                    T_TARGET.Update();
                }
                // Rebuilt from the DataTable, which already holds the new row, so TargetDevices
                // lists the device right away.
                _targetDevices = this.ReadDevices();
                trans.Commit();
            }
        }

        /// <summary>
        /// Removes the device's T_TARGET rows, then every T_PLAYLIST_SONG and T_PLAYLIST row
        /// carrying its TARGET_ID, then its T_PLAYLISTATT rows, deleting from disk the playlist
        /// files named by attribute 2001/1 and their .xtl counterparts. Throws RecordNotFound
        /// before anything is deleted when no target row matches.
        /// </summary>
        public virtual void DeleteDevice(ITargetDevice device)
        {
            using (Lock())
            using (var trans = this.BeginTrans())
            {
                // 削除対象が見つかるか？
                DataTable tgtTable = T_TARGET.Table;
                DataView vwTgt = tgtTable.DefaultView;
                using (TableUtilitiy.SaveViewParam(vwTgt))
                {
                    vwTgt.Sort = "TARGET_ID";
                    vwTgt.RowFilter = String.Format("{0}='{1}'"
                        , "TARGET_ID"
                        , (int)device.TargetID);
                    // An unknown TARGET_ID stops the method here, before any row or file is
                    // touched.
                    if (vwTgt.Count < 1)
                    {
                        throw new MusicRecordException(
                            this._databasePath,
                            tgtTable.TableName,
                            MusicRecordException.ErrorType.RecordNotFound,
                            String.Format("{0}='{1}' not found.",
                                "TARGET_ID", (int)device.TargetID));
                    }

                    // 削除対象を削除する
                    for (int i = 0; i < vwTgt.Count; i++)
                    {
                        vwTgt[i].Delete();
                    }

                    //コミット
                    T_TARGET.Update();
                }

                // デバイス以下のプレイリスト情報削除
                {
                    // A separate DataView rather than DefaultView, so shared view state is
                    // untouched; the same view is later pointed at T_PLAYLIST by reassigning Table
                    // and RowFilter.
                    var vw = new DataView();
                    vw.Table = this.T_PLAYLIST_SONG.Table;
                    vw.RowFilter = String.Format("{0}={1}",
                        "TARGET_ID", (int)device.TargetID);
                    // Walks backwards because each Delete drops the row from the filtered view and
                    // shifts later indices down by one.
                    for (int i = vw.Count - 1; 0 <= i; i--)
                    {
                        vw[i].Delete();
                    }
                    T_PLAYLIST_SONG.Update();

                    // Entries are written before playlists; the playlist rows are then filtered
                    // and removed the same way.
                    vw.Table = this.T_PLAYLIST.Table;
                    vw.RowFilter = String.Format("{0}={1}",
                        "TARGET_ID", (int)device.TargetID);
                    for (int i = vw.Count - 1; 0 <= i; i--)
                    {
                        vw[i].Delete();
                    }
                    T_PLAYLIST.Update();
                }

                // デバイス以下のプレイリスト属性情報削除
                {
                    var vw = new DataView();
                    vw.Table = this.T_PLAYLISTATT.Table;
                    vw.RowFilter = String.Format("{0}={1}",
                        "TARGET_ID", (int)device.TargetID);
                    for (int i = vw.Count - 1; 0 <= i; i--)
                    {
                        var row = vw[i];
                        // Attribute 2001/1 holds a playlist file path in STR_VALUE1; that file and
                        // the same path with extension xtl are deleted when they exist, before the
                        // row itself is deleted.
                        if ((int)row["ATT_ID"] == 2001 && (int)row["ATT_SUB_ID"] == 1)
                        {
                            String playlistfile = (String)row["STR_VALUE1"];
                            if (System.IO.File.Exists(playlistfile))
                            {
                                System.IO.File.Delete(playlistfile);
                            }
                            // Path.ChangeExtension("dir/list.m3u", "xtl") gives "dir/list.xtl".
                            if (System.IO.File.Exists(Path.ChangeExtension(playlistfile, "xtl")))
                            {
                                System.IO.File.Delete(Path.ChangeExtension(playlistfile, "xtl"));
                            }
                        }
                        // Every attribute row of the device is deleted, whether or not it named a
                        // file.
                        vw[i].Delete();
                    }
                    T_PLAYLISTATT.Update();
                }

                // Rebuilt before Commit so TargetDevices no longer lists the removed device.
                _targetDevices = this.ReadDevices();
                trans.Commit();
            }
        }
        /// <summary>
        /// Builds a new dictionary from T_TARGET sorted by kind, then name. For each row the stored
        /// class name is cut at the first comma, e.g. "Ns.Dev, AsmName" becomes "Ns.Dev";
        /// Type.GetType with a name that has no assembly part searches only the calling assembly
        /// and mscorlib. Rows whose type is not found or does not implement ITargetDevice are
        /// skipped without an error.
        /// </summary>
        public virtual ITargetDictionary ReadDevices()
        {
            using (Lock())
            {
                var tgtDevices = new TargetDictionary();
                DataView vwTgt = T_TARGET.Table.DefaultView;
                using (TableUtilitiy.SaveViewParam(vwTgt))
                {
                    // Sort on the shared DefaultView, bracketed by SaveViewParam like the other
                    // DefaultView edits.
                    vwTgt.Sort = String.Format("{0}, {1}", "TARGET_KIND", "TARGET_NAME");
                    for (int i = 0; i < vwTgt.Count; i++)
                    {
                        var rowTgt = vwTgt[i];
                        String sTargetClass = (String)rowTgt["TARGET_CLASS"];
                        // Only the type name is kept; the assembly part after the first comma is
                        // dropped.
                        sTargetClass = sTargetClass.Split(',')[0].Trim();
                        Type devType = Type.GetType(sTargetClass);
                        if (devType == null) continue;
                        // Activator needs a public parameterless constructor; every property is
                        // then set from the row.
                        ITargetDevice dev = Activator.CreateInstance(devType) as ITargetDevice;
                        if (dev == null) continue;

                        // Stored as int, so the cast goes through int to uint to restore the bit
                        // pattern written by AddDevice.
                        dev.TargetID = (uint)(int)rowTgt["TARGET_ID"];
                        dev.TargetKind = (TargetKind)(uint)(int)rowTgt["TARGET_KIND"];
                        dev.TargetFolder = new ManagedFilePath((String)rowTgt["TARGET_FOLDER"]);
                        // A null or DBNull icon column gives a null Icon.
                        if (rowTgt["ICON_IMAGE"] != null && !(rowTgt["ICON_IMAGE"] is DBNull))
                            dev.Icon = new PictureContents((byte[])rowTgt["ICON_IMAGE"]);
                        else
                            dev.Icon = null;
                        dev.TargetName = (String)rowTgt["TARGET_NAME"];
                        dev.TargetSize = (uint)(int)rowTgt["TARGET_SIZE"];
                        dev.TargetPlayer = (String)rowTgt["TARGET_PLAYER"];
                        dev.ExtendProperty = (String)rowTgt["EXTEND_PROPERTY"];

                        tgtDevices.Add(dev.TargetID, dev);
                    }
                }
                return tgtDevices;
            }
        }
        /// <summary>
        /// Returns the cached dictionary under the lock; since each rebuild assigns a new object, a
        /// reference a caller already holds keeps the older contents.
        /// </summary>
        public virtual ITargetDictionary TargetDevices
        {
            get
            {
                using (Lock())
                {
                    return _targetDevices;
                }
            }
        }

        /// <summary>
        /// Same duplicate-folder test as AddDevice, without writing anything; true means no
        /// registered device uses the folder.
        /// </summary>
        public virtual bool TestAddDevice(ITargetDevice device)
        {
            bool result = true;


            // 登録済みチェック
            {
                var tgtTable = this.T_TARGET.Table;
                // A private DataView, so T_TARGET's DefaultView is left untouched.
                using (var vw = new DataView())
                {
                    vw.Table = tgtTable;
                    vw.RowFilter = String.Format("{0}='{1}'"
						, "TARGET_FOLDER"
						, TableUtilitiy.dbEsc(device.TargetFolder.ManagedPath, false));
                    if (0 < vw.Count)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the row by TARGET_ID, overwrites every column except CREATED inside one row edit,
        /// writes it and rebuilds the device dictionary before commit. Unlike AddDevice it does not
        /// check the folder against other devices.
        /// </summary>
        public virtual void UpdateDevice(ITargetDevice device)
        {
            using (Lock())
            using (var trans = this.BeginTrans())
            {
                // 対象が見つかるか？

                DataTable tgtTable = T_TARGET.Table;
                DataView vwTgt = tgtTable.DefaultView;
                using (TableUtilitiy.SaveViewParam(vwTgt))
                {
                    vwTgt.Sort = "TARGET_ID";
                    vwTgt.RowFilter = String.Format("{0}='{1}'"
                        , "TARGET_ID"
                        , (int)device.TargetID);
                    // An unknown TARGET_ID throws RecordNotFound before any column is changed.
                    if (vwTgt.Count < 1)
                    {
                        throw new MusicRecordException(
                            this._databasePath,
                            tgtTable.TableName,
                            MusicRecordException.ErrorType.RecordNotFound,
                            String.Format("{0}='{1}' not found.",
                                "TARGET_ID", (int)device.TargetID));
                    }
                    // レコード登録
                    String datetime = TableUtilitiy.CurrentDateTimeStr();
                    // vwTgt[0] is a DataRowView; BeginEdit and EndEdit group the column
                    // assignments into one row edit.
                    var qRow = vwTgt[0];
                    qRow.BeginEdit();
                    qRow["TARGET_ID"] = (int)device.TargetID;
                    qRow["TARGET_KIND"] = (int)device.TargetKind;
                    qRow["TARGET_FOLDER"] = device.TargetFolder.ManagedPath;
                    qRow["ICON_IMAGE"] = device.Icon.Bytes;
                    qRow["TARGET_NAME"] = device.TargetName;
                    qRow["TARGET_SIZE"] = device.TargetSize;
                    qRow["TARGET_PLAYER"] = device.TargetPlayer;
                    qRow["TARGET_CLASS"] = device.GetType().AssemblyQualifiedName;
                    qRow["EXTEND_PROPERTY"] = device.ExtendProperty;
                    // MODIFIED is refreshed while CREATED keeps its original value.
                    qRow["MODIFIED"] = datetime;
                    qRow.EndEdit();

                    T_TARGET.Update();
                }
                // Rebuilt so TargetDevices reflects the new name, folder and other values.
                _targetDevices = this.ReadDevices();
                trans.Commit();
            }
        }

        #region 楽曲情報操作
        /// <summary>
        /// Adds or re-creates a song in the library only. If a song with this ID exists, callback
        /// decides whether to overwrite; true rewrites it through updateSongsCore with ForReCreate,
        /// which also replaces its attributes. Otherwise a master row, its attributes and its
        /// picture are written in one transaction. Returns the song ID, or an empty string when
        /// skipped.
        /// </summary>
        public string AddSong_NoEvent(UInt32 targetID, ISongInfo song, OverWriteConfirmDelegate callback)
        {
            // Any target other than 0 returns an empty string before anything is read.
            if (targetID != 0)
            {
                return "";
            }
            // Existing-song check by ID; a hit goes through the callback instead of inserting.
            ISongInfo oldSong = this.FindSongByID(targetID, song.SONG_ID);
            if (oldSong != null)
            {
                // A false answer from callback leaves the existing song untouched and returns
                // empty.
                if (!callback(oldSong, song))
                {
                    return "";
                }
                using (this.Lock())
                {
                    // ForReCreate with bReCreate true also resets CREATED and swaps the whole
                    // attribute set.
                    this.updateSongsCore(new[] { song.SONG_ID },
                        UpdateSongsMask.ForReCreate, song, true);
                }
            }
            else
            {
                using (Lock())
                using (var trans = BeginTrans())
                {
                    DataTable tbl = _T_SONG_MASTER.Table;

                    //作業用DataViewの取得
                    DataView vw = this.getSongDataViewForFind();

                    // 既存のレコードを探す
                    int iRow = this.findSongByID(song.SONG_ID);
                    DataRow row = null;
                    // A negative index from findSongByID means no row with that SONG_ID is in the
                    // sorted view.
                    if (iRow < 0)
                    {
                        // 新規レコード
                        row = tbl.NewRow();
                    }
                    else
                    {
                        // 既存レコード
                        row = vw[0].Row;
                    }

                    // 楽曲マスター更新
                    this.songToRow(row, UpdateSongsMask.ForReCreate, song);
                    // CREATED and MODIFIED get the same timestamp string.
                    row["MODIFIED"] = row["CREATED"] = TableUtilitiy.CurrentDateTimeStr();

                    row["TARGET_ID"] = (int)targetID;
                    row["SONG_ID"] = song.SONG_ID;

                    tbl.Rows.Add(row);

                    this._T_SONG_MASTER.Update();

                    //属性値の登録
                    foreach (ISongAttribute att in song.SONGATT)
                    {
                        // setSongAttCore inserts, changes or removes one T_SONGATT row per
                        // attribute and writes that table on each call.
                        this.setSongAttCore(song.SONG_ID, att.ATT_ID, att.ATT_SUB_ID,
                            att.INT_VALUE, att.STR_VALUE);
                    }

                    // addPicture does nothing for a null picture or an ID T_PICT already holds.
                    this.addPicture(song.PICT_ID);

                    trans.Commit();
                }
            }

            return song.SONG_ID;
        }

        /// <summary>
        /// Two paths by target. For a device (targetID not 0) only that device's playlist entries
        /// for the songs are removed. For the library (0) each song's master rows, attribute rows
        /// and playlist entries on every device are deleted, then pictures no longer named anywhere
        /// are removed. callback(done, total) returning false stops the loop.
        /// </summary>
        public bool DeleteSongs(UInt32 targetID, IList<String> songIDs, ProgressDelegate callback)
        {
            bool bsuccess = true;

            // Device path: only T_PLAYLIST_SONG is changed; songs stay in the library.
            if (targetID != 0)
            {
                bsuccess = true;
                // All matching entries are gathered before any is deleted, so the deletions do not
                // disturb the lookup view.
                var oDeleteRows = new List<DataRow>();
                using (this.Lock())
                {
                    // 削除対象となるレコードを探す
                    using (var vwPlaySongViewForFind = new DataView())
                    {
                        vwPlaySongViewForFind.Table = this.T_PLAYLIST_SONG.Table;
                        // Sorting on TARGET_ID, SONG_ID lets FindRows match the pair; it returns
                        // every entry of the song on that device, across all of its playlists.
                        vwPlaySongViewForFind.Sort = "TARGET_ID, SONG_ID";
                        foreach (String sSongID in songIDs)
                        {
                            // The key array must follow the Sort order: device ID as int first,
                            // then the song ID.
                            DataRowView[] foundRows = vwPlaySongViewForFind.FindRows(new object[] { (int)targetID, sSongID });
                            foreach (DataRowView target in foundRows)
                            {
                                oDeleteRows.Add(target.Row);
                            }
                        }
                    }

                    //削除
                    foreach (DataRow row in oDeleteRows.Counter())
                    {
                        // Counter() and LoopContext.Count supply the running index passed to
                        // callback with the total; on a false return the loop ends, and rows
                        // deleted before that are still written below.
                        if(callback!=null){
                            if(!callback(LoopContext.Count, oDeleteRows.Count)){
                                bsuccess = false;
                                break;
                            }
                        }
                        row.Delete();
                    }

                    // A transaction is opened only when something was found; the lock is still
                    // held around it.
                    if (0 < oDeleteRows.Count)
                    {
                        using (var trans = this.BeginTrans())
                        {
                            T_PLAYLIST_SONG.Update();
                            trans.Commit();
                        }
                    }
                }
                return bsuccess;
            }
            else
            {
                // Library path: exceptions are traced and rethrown.
                try
                {
                    var songCount = songIDs.Count;
                    var finishedCount = 0;

                    // Picture IDs of the deleted songs, keyed to skip duplicates; they are checked
                    // for other users only after all deletions are written.
                    var oPictIDs = new Dictionary<string, string>();
                    using (this.Lock())
                    using (var trans = BeginTrans())
                    {
                        // PLAYLIST_SONGから削除する
                        var ms = _T_SONG_MASTER;
                        using (var songView = new DataView())
                        {
                            songView.Table = ms.Table;
                            songView.Sort = "SONG_ID";
                            using (var pliView = new DataView())
                            {
                                pliView.Table = T_PLAYLIST_SONG.Table;
                                pliView.Sort = "SONG_ID";
                                using (var attView = new DataView())
                                {
                                    attView.Table = T_SONGATT.Table;
                                    attView.Sort = "SONG_ID";

                                    foreach (var songID in songIDs)
                                    {
                                        // T_SONG_MASTERから削除
                                        int iRow = songView.Find(songID);
                                        // Reads from Find's index while SONG_ID still matches;
                                        // Delete removes the row from the view, so the next match
                                        // slides into the same index and iRow never advances.
                                        while (0 <= iRow && iRow < songView.Count)
                                        {
                                            var row = songView[iRow];
                                            if ((String)row["SONG_ID"] != songID)
                                                break;
                                            String pictID = (String)row["PICT_ID"];
                                            if (pictID != "" && !oPictIDs.ContainsKey(pictID))
                                            {
                                                oPictIDs.Add(pictID, pictID);
                                            }
                                            // The picture ID is collected before the row is
                                            // deleted, while its values can still be read.
                                            row.Delete();
                                        }

                                        // T_SONGATTから削除
                                        iRow = attView.Find(songID);
                                        // Same walk on the attribute view: the loop ends once the
                                        // index runs past the view or a different SONG_ID sits
                                        // there.
                                        while (0 <= iRow && iRow < attView.Count)
                                        {
                                            if ((String)attView[iRow]["SONG_ID"] != songID)
                                                break;
                                            // Deletes the row at that index through the view.
                                            attView.Delete(iRow);
                                        }

                                        // T_PLAYLIST_SONGから削除
                                        iRow = pliView.Find(songID);
                                        while (0 <= iRow && iRow < pliView.Count)
                                        {
                                            if ((String)pliView[iRow]["SONG_ID"] != songID)
                                                break;
                                            pliView.Delete(iRow);
                                        }

                                        // Counted after all three tables are handled for this
                                        // song; the cancel check comes after the increment, so
                                        // stopping on the last song still yields finishedCount
                                        // equal to songCount, e.g. 3 of 3, and the method returns
                                        // true.
                                        finishedCount++;
                                        if(callback!=null){
                                            if(!callback(finishedCount,songCount)){
                                                break;
                                            }
                                        }
                                    }

                                    // Writes the three tables in master, attribute, playlist order
                                    // once the loop ends, also when the callback stopped it early.
                                    ms.Update();
                                    T_SONGATT.Update();
                                    T_PLAYLIST_SONG.Update();
                                }
                            }
                        }

                        // Checked after Update, since deleteNoUsePicture looks in the master and
                        // picture-list tables for rows still naming the ID.
                        foreach (var pictID in oPictIDs.Keys)
                            this.deleteNoUsePicture(pictID);

                        trans.Commit();
                    }

                    // True only when every song was processed.
                    return songCount <= finishedCount;
                }
                catch (Exception e)
                {
                    // Traced and rethrown; the transaction's using block disposes it without
                    // Commit.
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    System.Diagnostics.Trace.WriteLine(e.StackTrace);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns a SongInfo built from the library row with this SONG_ID, with its attributes and
        /// picture filled in, or null when the ID is null, empty or absent.
        /// </summary>
        public ISongInfo FindSongByID(UInt32 targetID, String songID)
        {
      	    targetID = 0;
            // エラー判定
            if (songID == null || songID == "") return null;

            using (this.Lock())
            {
                // マスターのレコードを探す
                var vwFindSong = this.getSongDataViewForFind();
                // findSongByID uses the cached SONG_ID-sorted view, and the index is valid in that
                // same view.
                int iMaster = this.findSongByID(songID);
                if (iMaster < 0) return null;

                var rowMaster = vwFindSong[iMaster].Row;
                return this.songFromRow(rowMaster);
            }
        }
        #endregion

        #region プレイリスト操作
        /// <summary>
        /// Returns playlist names keyed by lowercase form with the first spelling seen as value,
        /// for the target's playlists that are not marked Delete and are not the default container.
        /// Names whose contents kind shares no bit with mask are removed, e.g. a mask of Video
        /// keeps only playlists holding attribute 2102/1.
        /// </summary>
        public Dictionary<String, String> GetAllPlaylistNames(UInt32 targetID, PlaylistContentsKind mask)
        {
            using (var vwPlaylist = new DataView())
            {
                vwPlaylist.Table = this.T_PLAYLIST.Table;
                // Three conditions: the target, not marked deleted, and not the ID returned by
                // Const.GetDefaultContainerID for this target.
                vwPlaylist.RowFilter = string.Format("TARGET_ID={0} and SYNC_ACTION<>{1} and PLAYLIST_ID<>'{2}'"
                    ,(int)targetID,(int)SyncActions.Delete, Const.GetDefaultContainerID(targetID));
                vwPlaylist.Sort = "PLAYLIST_NAME";
                var names=getAllSpecifiedNames(vwPlaylist, "PLAYLIST_NAME");
                // Keys are copied to an array first, because removing from a Dictionary while
                // enumerating its Keys would throw.
                var oKeys = new String[names.Count];
                names.Keys.CopyTo(oKeys,0);
                foreach (String key in oKeys)
                {
                    String sRealName = names[key];
                    PlaylistContentsKind playlistKind = this.GetPlaylistContentsKind(targetID, sRealName);
                    // Each name is resolved back to an ID by GetPlaylistContentsKind, so one
                    // lookup runs per name.
                    if ((playlistKind & mask) == 0)
                    {
                        names.Remove(key);
                    }
                }
                return names;
            }
        }

        /// <summary>
        /// Maps each library song's real file path, compared case-insensitively, to its parsed
        /// FILE_DATE. When two rows give the same path the first row's date is kept. A date that
        /// cannot be parsed is logged and stored as DateTime's default value.
        /// </summary>
        public virtual IDictionary<String, DateTime> GetFileDateTimeDictionary(FinderCallback callback)
        {
            var oPathContext = ManagedPathContext.Create();
            // Case-insensitive keys, so two rows whose paths differ only in case count as the same
            // file.
            var oDict = new Dictionary<String, DateTime>(
                new CustomComparer(System.Globalization.CompareOptions.IgnoreCase));

            foreach (DataRow row in this._T_SONG_MASTER.Table.Rows)
            {
                String sDir = (String)row["IMPORT_FOLDER"];
                String sName = (String)row["FILE_NAME"];
                String sDate = (String)row["FILE_DATE"];

                // The managed path is IMPORT_FOLDER and FILE_NAME joined with no separator added.
                String sPath = oPathContext.GetRealPath2(
                    new ManagedFilePath(sDir + sName));

                //登録済みなら無視
                if (oDict.ContainsKey(sPath))
                {
                    // The first row for a path wins; later rows with the same path are skipped.
                    continue;
                }
                // Default value, kept when parsing throws.
                DateTime date = new DateTime();
                try
                {
                    date = sDate.ParseSOLBETORDateTime();
                }
                catch (Exception ex)
                {
                    ExceptionLog.Write(ex, "GetFileDateTimeDectionary");
                }

                oDict.Add(sPath, date);
            }
            return oDict;
        }

        #region 共通
        /// <summary>
        /// Runs DataTable.Compute and converts whatever numeric type it returns to ulong. DBNull,
        /// which Sum returns when no row matches, gives 0. Floating results are truncated, e.g.
        /// 12.9 becomes 12.
        /// </summary>
        public static ulong tableCompute(DataTable table, String expression, String filter)
        {
            ulong value = 0;
            object o = table.Compute(expression, filter);
            // DBNull is tested first because it is not a number and would fail the final cast.
            if (o is DBNull) return 0;
            else if (o is int) value = (ulong)(int)o;
            else if (o is uint) value = (uint)o;
            else if (o is long) value = (ulong)(long)o;
            else if (o is ulong) value = (ulong)o;
            else if (o is float) value = (ulong)(float)o;
            else if (o is double) value = (ulong)(double)o;
            else if (o is decimal) value = (ulong)(decimal)o;
            else value = (ulong)o;
            return value;
        }
        #endregion

        /// <summary>
        /// Takes the lock and delegates to setSongAttCore; empty intValues and strValues together
        /// delete the attribute.
        /// </summary>
        public void SetSongAtt(string songID, int attID, int subID, IList<int> intValues, IList<string> strValues)
        {
            using (this.Lock())
            {
                this.setSongAttCore(songID, attID, subID, intValues, strValues);
            }
        }

        /// <summary>
        /// Locates the row by song.SONG_ID and writes only the fields selected by mask; attributes
        /// are left as they are because bReCreate is false.
        /// </summary>
        public void UpdateSong(UInt32 targetID, ISongInfo song, UpdateSongsMask mask)
        {
            this.updateSongsCore(new[] { song.SONG_ID }, mask, song, false);
        }
        /// <summary>
        /// Writes the same masked fields from info to every listed song; a missing ID, or one whose
        /// row is marked Delete, throws RecordNotFound.
        /// </summary>
        public virtual void UpdateSongs(uint targetID, IList<string> songIDs, UpdateSongsMask mask, ISongInfo info)
        {
            updateSongsCore(songIDs, mask, info, false);
        }


        /// <summary>
        /// Creates a playlist on a device. An existing live name is an error; a name whose row is
        /// marked Delete is revived by resetting SYNC_ACTION to 0 and keeps its old PLAYLIST_ID.
        /// Video playlists also get attribute 2102/1 holding five zero ints and five empty strings.
        /// </summary>
        public void AddNewPlaylist(UInt32 targetID, string playlistName, PlaylistContentsKind kind)
        {
            // Lowercase GUID string used as the new PLAYLIST_ID; it is unused when an existing row
            // is revived.
            string newID = Guid.NewGuid().ToString().ToLower();
            // Target 0 returns before anything is read or written.
            if (targetID == 0)
            {
                return;
            }

            using (this.Lock())
            using (var trans = this.BeginTrans())
            {
                DataTable tbl = this.T_PLAYLIST.Table;

                //一時DataViewの取得
                var vw = tbl.DefaultView;

                DataRow row = null;
                using (TableUtilitiy.SaveViewParam(vw))
                {
                    vw.RowFilter = String.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}'"
                        ,(int)targetID, TableUtilitiy.dbEsc(playlistName,false));
                    // No row with this name: a new one is added with SYNC_ACTION 0 and an empty
                    // SYNCHRONIZED.
                    if (vw.Count < 1)
                    {
                        row = tbl.NewRow();
                        row["PLAYLIST_ID"] = newID;
                        row["SYNC_ACTION"] = 0;
                        row["TARGET_ID"] = (int)targetID;
                        row["PLAYLIST_NAME"] = playlistName;
                        row["CREATED"] = row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                        row["SYNCHRONIZED"] = "";
                        tbl.Rows.Add(row);
                    }
                    else if ((int)vw[0]["SYNC_ACTION"] == (int)SyncActions.Delete)
                    {
                        // 対象が削除扱いの場合、上書きする
                        row = vw[0].Row;
                        row.BeginEdit();
                        // Reviving: SYNC_ACTION goes back to 0 and MODIFIED is refreshed; CREATED
                        // and the ID stay.
                        row["SYNC_ACTION"] = 0;
                        row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                        row.EndEdit();
                    }
                    else
                    {
                        // A live playlist with this name already exists on the target.
                        throw new MusicRecordException(
                            this._databasePath,
                            tbl.TableName,
                            MusicRecordException.ErrorType.RecordExists,
                            string.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' always exists.",
                            targetID, playlistName));
                    }
                }

                // Written before the attribute is set, because SetPlaylistAtt reads the row's
                // PLAYLIST_ID.
                T_PLAYLIST.Update();

                // GetPlaylistContentsKind tests only whether attribute 2102/1 exists, not its
                // values.
                if (kind == PlaylistContentsKind.Video) {
                    SetPlaylistAtt(targetID, (String)row["PLAYLIST_ID"], 2102, 1, new int[5], new string[]{"","","","",""});
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Video when attribute 2102/1 exists for the playlist's ID, otherwise Song. An unknown
        /// name gives an empty ID, which matches no attribute row, so the result is Song.
        /// </summary>
        public PlaylistContentsKind GetPlaylistContentsKind(UInt32 targetID, String playlistName)
        {
            string playlistID = this.GetPlaylistID(targetID, playlistName);
            // Looked up by playlist ID alone; GetPlaylistTableInfo's filter has no TARGET_ID term.
            var infoRow = GetPlaylistTableInfo(targetID, playlistID, 2102, 1);
            if (infoRow != null) {
                return PlaylistContentsKind.Video;
            }
            return PlaylistContentsKind.Song;
        }

        /// <summary>
        /// Appends songIDs to the end of the named playlist on toTargetID: the current order is
        /// read, the IDs are appended, the list is rewritten through replacePlaylistSongCore and
        /// the playlist's MODIFIED is refreshed. Exceptions in that part are traced and not
        /// rethrown, and the method still returns true.
        /// </summary>
        public bool AddPlaylistSongs(UInt32 toTargetID, string playlistName, UInt32 fromTargetID, IList<String> songIDs, ProgressDelegate callback)
        {
            bool success = true;
            using (this.Lock())
            {
                // 転送先プレイリストの情報を取得する
                String playlistID = this.getPlaylistID(toTargetID, playlistName);
                // getPlaylistID returns an empty string when no live playlist on the target has
                // that name.
                if (playlistID == "")
                {
                    throw new MusicRecordException(
                        this._databasePath,
                        "T_PLAYLIST",
                        MusicRecordException.ErrorType.RecordNotFound,
                        string.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' not found.",
                        (int)toTargetID, playlistName));
                }

                // 自動同期動作中は、途中でMySongListファイルの書き込みを行わないように
                // テーブルの更新を止めておく

                try
                {
                    // Suspended before any write and resumed in the finally block, so the resume
                    // also runs when the body throws.
                    T_PLAYLIST.SuspendUpdate();
                    T_PLAYLIST_SONG.SuspendUpdate();
                    // ここからテーブルの更新を止める

                    // 転送先に読み込む
                    var songIDsTo = this.readPlaylistSongCore(toTargetID, playlistID);

                    // 指定されたIDを追加
                    foreach (string id in songIDs)
                        songIDsTo.Add(id);

                    // 問題なければプレイリストに書き込む
                    this.replacePlaylistSongCore(toTargetID, playlistID, songIDsTo, null);

                    // プレイリストのタイムスタンプを更新
                    var vwPlaylist = new DataView();
                    try
                    {
                        vwPlaylist.Table = T_PLAYLIST.Table;
                        // The filter has no TARGET_ID term, so every T_PLAYLIST row with this
                        // PLAYLIST_ID gets the new MODIFIED value.
                        vwPlaylist.RowFilter = String.Format("PLAYLIST_ID = '{0}'", playlistID);
                        if (0 < vwPlaylist.Count)
                        {
                            for (int i = 0; i < vwPlaylist.Count; i++)
                            {
                                var row = vwPlaylist[i].Row;
                                row.BeginEdit();
                                row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                                row.EndEdit();
                            }
                            T_PLAYLIST.Update();
                        }
                    }
                    finally
                    {
                        vwPlaylist.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // Traced only; control continues to the finally block.
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    System.Diagnostics.Trace.WriteLine(e.StackTrace);
                }
                finally
                {
                    // Both accessors are resumed inside one transaction, which commits even if a
                    // resume throws.
                    using (var trans = this.BeginTrans())
                    {
                        // ここで「キュー」に溜じった分がまとめて処理される
                        // 通常使用ではQueueはからになっている
                        try
                        {
                            // ResumeUpdate(true) is called on both accessors; a failure is traced
                            // and Commit still runs.
                            T_PLAYLIST.ResumeUpdate(true);
                            T_PLAYLIST_SONG.ResumeUpdate(true);
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine(e.Message);
                            System.Diagnostics.Trace.WriteLine(e.StackTrace);
                        }
                        trans.Commit();
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Deletes the T_PLAYLIST rows with this name, then the entries and attributes under the
        /// first match's PLAYLIST_ID, then empties the artwork list kept under the playlist name. A
        /// name that is not found returns without error, while DeletePlaylistSong throws in that
        /// case.
        /// </summary>
        public void DeletePlaylist(UInt32 targetID, String playlistName)
        {
            using (this.Lock())
            using (var trans = this.BeginTrans())
            {
                String playlistID = null;

                // The name filter does not exclude rows marked Delete, so such rows match here as
                // well.
                DataRow[] rows = this.T_PLAYLIST.Table.Select(
                    String.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}'",
                    (int)targetID, TableUtilitiy.dbEsc(playlistName,false)));
                // Nothing matched: return without writing; the transaction is disposed
                // uncommitted.
                if (rows.Length < 1) return;

                // Entries and attributes below are selected by this ID alone, with no TARGET_ID
                // term.
                playlistID = (String)rows[0]["PLAYLIST_ID"];
                foreach (var row in rows)
                {
                    row.Delete();
                }

                T_PLAYLIST.Update();

                //プレイリストに含まれる曲を削除
                rows = this.T_PLAYLIST_SONG.Table.Select(
                    String.Format("PLAYLIST_ID='{0}'", playlistID));
                if (0 < rows.Length)
                {
                    // Expressions on T_PLAYLIST_SONG are cleared for the bulk delete and set again
                    // in finally, even if Update throws.
                    this.T_PLAYLIST_SONG.Table.ClearAllExpression();
                    try
                    {
                        foreach (var row in rows)
                        {
                            row.Delete();
                        }
                        T_PLAYLIST_SONG.Update();
                    }
                    finally
                    {
                        this.T_PLAYLIST_SONG.Table.SetAllExpression();
                    }
                }
                // プレイリスト属性テーブルも削除
                rows = this.T_PLAYLISTATT.Table.Select(
                    String.Format("PLAYLIST_ID='{0}'", playlistID));
                // Attribute rows for the ID are removed and written only when any exist.
                if (0 < rows.Length)
                {
                    foreach (var row in rows)
                    {
                        row.Delete();
                    }
                    T_PLAYLISTATT.Update();
                }


                // プレイリストに登録されているアートワークを削除
                ReplacePictureList(targetID, playlistName, new IPictureContents[] { });

                trans.Commit();
            }
        }

        /// <summary>
        /// listSongIDs holds LISTSONG_ID values, not song IDs; each matching entry of the playlist
        /// is removed and the playlist's MODIFIED is refreshed. Remaining entries keep their
        /// PLAYLIST_NO, so numbering can have gaps while reads still return them in order, since
        /// they sort by PLAYLIST_NO.
        /// </summary>
        public void DeletePlaylistSong(UInt32 targetID, String playlistName, IList<int> listSongIDs)
        {
            using (this.Lock())
            using (var trans = this.BeginTrans())
            {
                String playlistID = this.getPlaylistID(targetID, playlistName);
                if (playlistID == "")
                {
                    throw new MusicRecordException(
                        this._databasePath,
                        "T_PLAYLIST",
                        MusicRecordException.ErrorType.RecordNotFound,
                        string.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' not found.",
                        (int)targetID, playlistName));
                }

                // No progress callback is passed, so every entry is visited.
                this.deletePlaylistSongCore(targetID, playlistID, listSongIDs, null);

                var vwPlaylist = new DataView();
                vwPlaylist.Table = T_PLAYLIST.Table;
                // The filter has no TARGET_ID term; all T_PLAYLIST rows with this ID get the new
                // MODIFIED.
                vwPlaylist.RowFilter = String.Format("PLAYLIST_ID = '{0}'", playlistID);
                if (0 < vwPlaylist.Count)
                {
                    for (int i = 0; i < vwPlaylist.Count; i++)
                    {
                        var row = vwPlaylist[i].Row;
                        row.BeginEdit();
                        row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                        row.EndEdit();
                    }
                    T_PLAYLIST.Update();
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Returns the live T_PLAYLISTATT table, not a copy; edits made to it by the caller change
        /// this object's data.
        /// </summary>
        public DataTable GetPlaylistAttTable()
        {
            using (Lock())
            {
                return T_PLAYLISTATT.Table;
            }
        }

        /// <summary>
        /// Uses Encoding.Default, the system's default text encoding.
        /// </summary>
        public void ExportPlaylist(UInt32 targetID, String playlistName, String outputFilename)
        {
            ExportPlaylist(targetID, playlistName, outputFilename, Encoding.Default);
        }

        /// <summary>
        /// Writes one real file path per line for the songs that CreateCustomFilteredView selects
        /// for the playlist, skipping songs whose real path comes back empty; an existing output
        /// file is overwritten.
        /// </summary>
        public void ExportPlaylist(UInt32 targetID, String playlistName, String outputFilename, System.Text.Encoding encoding)
        {
            using (Lock())
            {
                ManagedPathContext oPathContext = ManagedPathContext.Create();

                String playlistID = this.getPlaylistID(targetID, playlistName);

                // StreamWriter with append false truncates the file.
                using (StreamWriter sw = new StreamWriter(outputFilename, false, encoding))
                {
                    // The view owns its snapshot table; disposing it through IDisposable, as using
                    // does, disposes that table too.
                    using (DataView vwFiltered = CreateCustomFilteredView(targetID, playlistName, null, null))
                    {
                        foreach (DataRowView rowView in vwFiltered)
                        {
                            String sDir = (String)rowView["IMPORT_FOLDER"];
                            String sName = (String)rowView["FILE_NAME"];
                            ManagedFilePath stdPath = new ManagedFilePath(sDir + sName);
                            // GetRealPath turns the managed path into a disk path; an empty result
                            // means the song is left out of the file.
                            String sPath = oPathContext.GetRealPath(stdPath);
                            if (sPath != string.Empty) sw.WriteLine(sPath);
                        }
                    }
                    sw.Flush();
                }
            }
        }

        /// <summary>
        /// Returns the live attribute table without taking the lock.
        /// </summary>
        public DataTable GetSongAttTable()
        {
            return (T_SONGATT.Table);
        }

        /// <summary>
        /// Public form of getPlaylistID: empty string when no live playlist on the target has that
        /// name.
        /// </summary>
        public String GetPlaylistID(UInt32 targetID, String playlistName)
        {
            return getPlaylistID(targetID, playlistName);
        }
        /// <summary>
        /// Public form of getPlaylistName: empty string when no live playlist on the target has
        /// that ID.
        /// </summary>
        public String GetPlaylistName(UInt32 targetID, String playlistID)
        {
            return getPlaylistName(targetID, playlistID);
        }

        /// <summary>
        /// Copies the first T_PLAYLISTATT row matching PLAYLIST_ID, ATT_ID and ATT_SUB_ID into a
        /// PlaylistAttTableInfo, or returns null. Null columns leave the matching fields at their
        /// defaults. The filter has no TARGET_ID term.
        /// </summary>
        public PlaylistAttTableInfo GetPlaylistTableInfo(UInt32 target, String playlistID, int attID, int attSubID)
        {
            PlaylistAttTableInfo info = null;
            using (Lock())
            {
                var vw = new DataView();
                try
                {
                    vw.Table = T_PLAYLISTATT.Table;
                    // A private DataView, disposed in finally, so the shared views keep their
                    // state.
                    vw.RowFilter = string.Format(
                        "PLAYLIST_ID='{0}' and ATT_ID={1} and ATT_SUB_ID={2}",
                        playlistID, attID, attSubID);
                    if (0 < vw.Count)
                    {
                        var row = vw[0].Row;
                        // The keys are compared again in C#; the filter follows the table's
                        // CaseSensitive setting, while == on strings is ordinal.
                        if ((string)row["PLAYLIST_ID"] == playlistID &&
                            (int)row["ATT_ID"] == attID &&
                            (int)row["ATT_SUB_ID"] == attSubID)
                        {
                            info = new PlaylistAttTableInfo();
                            info.PLAYLIST_ID = (String)row["PLAYLIST_ID"];
                            info.ATT_ID = (int)row["ATT_ID"];
                            info.ATT_SUB_ID = (int)row["ATT_SUB_ID"];

                            // Each column is copied only when not null.
                            if (!row.IsNull("INT_VALUE1")) info.INT_VALUE1 = (int)row["INT_VALUE1"];
                            if (!row.IsNull("INT_VALUE2")) info.INT_VALUE2 = (int)row["INT_VALUE2"];
                            if (!row.IsNull("INT_VALUE3")) info.INT_VALUE3 = (int)row["INT_VALUE3"];
                            if (!row.IsNull("INT_VALUE4")) info.INT_VALUE4 = (int)row["INT_VALUE4"];
                            if (!row.IsNull("INT_VALUE5")) info.INT_VALUE5 = (int)row["INT_VALUE5"];
                            if (!row.IsNull("STR_VALUE1")) info.STR_VALUE1 = (String)row["STR_VALUE1"];
                            if (!row.IsNull("STR_VALUE2")) info.STR_VALUE2 = (String)row["STR_VALUE2"];
                            if (!row.IsNull("STR_VALUE3")) info.STR_VALUE3 = (String)row["STR_VALUE3"];
                            if (!row.IsNull("STR_VALUE4")) info.STR_VALUE4 = (String)row["STR_VALUE4"];
                            if (!row.IsNull("STR_VALUE5")) info.STR_VALUE5 = (String)row["STR_VALUE5"];

                        }
                    }
                }
                finally
                {
                    vw.Dispose();
                }
            }


            return info;
        }

        /// <summary>
        /// Song IDs of the named playlist in PLAYLIST_NO order; the same song may appear more than
        /// once. Throws RecordNotFound for an unknown name.
        /// </summary>
        public IList<String> ReadPlaylistSong(UInt32 targetID, String playlistName)
        {
            IList<String> songIDs;
            using (Lock())
            {
                // プレイリストID
                String playlistID = this.getPlaylistID(targetID, playlistName);
                if (playlistID == "")
                {
                    throw new MusicRecordException(
                        this._databasePath,
                        "T_PLAYLIST",
                        MusicRecordException.ErrorType.RecordNotFound,
                        string.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' not found.",
                            (int)targetID, playlistName));
                }
                songIDs = this.readPlaylistSongCore(targetID, playlistID);
            }
            return songIDs;
        }

        /// <summary>
        /// Renames a live playlist: rejects the new name if another live playlist on the target
        /// already uses it, finds the live row with the old name, renames it, then moves its
        /// artwork list from the old name to the new one.
        /// </summary>
        public void RenamePlaylist(UInt32 targetID, String oldName, String newName)
        {
            using (Lock())
            using (var trans = this.BeginTrans())
            {
                DataTable tbl = T_PLAYLIST.Table;
                //一時View
                var vw = tbl.DefaultView;
                using (TableUtilitiy.SaveViewParam(vw))
                {

                    // The playlist's own ID is excluded from the clash test, so renaming to its
                    // current name is not reported as a clash.
                    String oldID = getPlaylistID(targetID, oldName);
                    // Any other live playlist on the target with the new name blocks the rename.
                    vw.RowFilter = String.Format("TARGET_ID={0} and PLAYLIST_ID<>'{1}' and PLAYLIST_NAME='{2}' and SYNC_ACTION<>{3}",
                        (int)targetID,
                        oldID,
                        TableUtilitiy.dbEsc(newName, false),
                        (int)SyncActions.Delete);
                    if (0 < vw.Count)
                    {
                        throw new MusicRecordException(
                            this._databasePath,
                            tbl.TableName,
                            MusicRecordException.ErrorType.RecordExists,
                            string.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' always exists.",
                            targetID, newName));
                    }
                    // The row to rename: live, on this target, with the old name.
                    vw.RowFilter = String.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' and SYNC_ACTION<>{2}",
                        (int)targetID,
                        TableUtilitiy.dbEsc(oldName, false),
                        (int)SyncActions.Delete);
                    if (vw.Count < 1)
                    {
                        throw new MusicRecordException(
                            this._databasePath,
                            tbl.TableName,
                            MusicRecordException.ErrorType.RecordNotFound,
                            string.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' not found.",
                            targetID, oldName));
                    }
                    var row = vw[0].Row;
                    row.BeginEdit();
                    row["PLAYLIST_NAME"] = newName;
                    row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                    row.EndEdit();
                    T_PLAYLIST.Update();
                }

                // 付随するArtworkのリストを入れ替える
                var pictList = this.ReadPictureList(targetID, oldName);
                // Artwork lists are keyed by playlist name, so the list is read under the old
                // name, emptied there and written under the new one. Emptying may delete pictures
                // nothing else names; the following call adds them back from the contents read
                // above.
                this.ReplacePictureList(targetID, oldName, new IPictureContents[] { });
                this.ReplacePictureList(targetID, newName, pictList);

                trans.Commit();
            }
        }

        /// <summary>
        /// Replaces the named playlist's entries with songIDs in the given order and refreshes
        /// MODIFIED; throws RecordNotFound for an unknown name. Errors inside
        /// replacePlaylistSongCore are logged and rolled back there, not thrown here.
        /// </summary>
        public void ReplacePlaylistSong(UInt32 targetID, String playlistName, IList<String> songIDs)
        {
            using (Lock())
            using (var trans = this.BeginTrans())
            {
                // プレイリストID
                String playlistID = this.getPlaylistID(targetID, playlistName);
                if (playlistID == "")
                {
                    throw new MusicRecordException(
                        this._databasePath,
                        "T_PLAYLIST",
                        MusicRecordException.ErrorType.RecordNotFound,
                        string.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' not found.",
                        (int)targetID, playlistName));
                }

                // プレイリストに書き込む
                this.replacePlaylistSongCore(targetID, playlistID, songIDs, null);

                // MODIFIED is refreshed on every T_PLAYLIST row with this ID, since the filter has
                // no TARGET_ID term.
                var vwPlaylist = new DataView();
                vwPlaylist.Table = T_PLAYLIST.Table;
                vwPlaylist.RowFilter = String.Format("PLAYLIST_ID = '{0}'", playlistID);
                if (0 < vwPlaylist.Count)
                {
                    for (int i = 0; i < vwPlaylist.Count; i++)
                    {
                        var row = vwPlaylist[i].Row;
                        row.BeginEdit();
                        row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                        row.EndEdit();
                    }
                    T_PLAYLIST.Update();
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// setPlaylistAttCore takes the lock itself.
        /// </summary>
        public void SetPlaylistAtt(uint targetID, string playlistID, int attID, int subID, IList<int> intValues, IList<string> strValues)
        {
            setPlaylistAttCore(targetID, playlistID, attID, subID, intValues, strValues);
        }

        /// <summary>
        /// Copies a playlist by name from one target to another: creates it with the same kind,
        /// copies the song order, copies every attribute row of the source ID with TARGET_ID and
        /// PLAYLIST_ID rewritten, then copies the artwork list. A live name already on toTarget
        /// makes AddNewPlaylist throw.
        /// </summary>
        public virtual void CopyPlaylist(UInt32 toTarget, UInt32 fromTarget, String playlistName)
        {
            using (Lock())
            using (var trans = this.BeginTrans())
            {
                // The kind is read first so a Video playlist gets its 2102/1 attribute when
                // created.
                PlaylistContentsKind kind = GetPlaylistContentsKind(fromTarget, playlistName);
                // プレイリストを作る
                AddNewPlaylist(toTarget, playlistName, kind);
                // IDs are looked up after creation, since a revived row keeps its old ID.
                String fromPlaylistID = getPlaylistID(fromTarget, playlistName);
                String toPlaylistID = getPlaylistID(toTarget, playlistName);

                // 曲を転送する
                var songIDs = this.readPlaylistSongCore(fromTarget, fromPlaylistID);
                // No callback: all songs are copied.
                replacePlaylistSongCore(toTarget, toPlaylistID, songIDs, null);

                // プレイリスト属性をコピー
                var vwDynAtt = getPlaylistAttForFind();
                // FindRows on the cached PLAYLIST_ID-sorted view returns every attribute row with
                // the source ID, whatever its TARGET_ID.
                foreach (DataRowView rowview in vwDynAtt.FindRows((object)fromPlaylistID))
                {
                    var row = rowview.Row;
                    DataRow newrow = null;

                    String pl_id = (String)row["PLAYLIST_ID"];
                    int att_id = (int)row["ATT_ID"];
                    int att_sub_id = (int)row["ATT_SUB_ID"];

                    // An attribute row with the same ATT_ID and ATT_SUB_ID under the destination
                    // ID is overwritten in place; otherwise a new row is filled and added.
                    var oldrows = this.T_PLAYLISTATT.Table.Select(string.Format(
                        "{0}='{1}' and {2}={3} and {4}={5}",
                        "PLAYLIST_ID", toPlaylistID, "ATT_ID", att_id, "ATT_SUB_ID", att_sub_id));
                    if (0 < oldrows.Length)
                    {
                        newrow = oldrows[0];
                        newrow.BeginEdit();
                    }
                    else
                    {
                        newrow = this.T_PLAYLISTATT.Table.NewRow();
                    }

                    // 項目をコピー
                    foreach (DataColumn col in this.T_PLAYLISTATT.Table.Columns)
                    {
                        // Every other column, CREATED and MODIFIED included, is copied from the
                        // source row.
                        if (col.ColumnName == "TARGET_ID")
                        {
                            newrow[col] = (int)toTarget;
                        }
                        else if (col.ColumnName == "PLAYLIST_ID")
                        {
                            newrow[col] = toPlaylistID;
                        }
                        else
                        {
                            newrow[col] = row[col];
                        }
                    }

                    // Existing rows close their edit; new rows are added only after all columns
                    // are set.
                    if (0 < oldrows.Length)
                    {
                        newrow.EndEdit();
                    }
                    else
                    {
                        T_PLAYLISTATT.Table.Rows.Add(newrow);
                    }
                }
                // One write for all copied attribute rows.
                T_PLAYLISTATT.Update();

                // プレイリストに含まれるアートワークもコピーする
                var pictIDs = this.ReadPictureList(fromTarget, playlistName);
                // Artwork lists are keyed by name, so the same name reads the source list and
                // writes the destination list.
                this.ReplacePictureList(toTarget, playlistName, pictIDs);
                trans.Commit();
            }
        }
        #endregion

        #region ウォッチフォルダ操作
        /// <summary>
        /// Returns FOLDER_PATH values in sorted order.
        /// </summary>
        public IList<String> ReadWatchFolders()
        {
            List<String> oPaths;
            using (this.Lock())
            {
                oPaths = new List<string>();

                DataTable oFoldTable = T_WATCHFOLDER.Table;
                DataView oFoldView = oFoldTable.DefaultView;
                // The sort is set on the shared DefaultView and left in place; WriteWatchFolders
                // calls Find on that view and needs it.
                oFoldView.Sort = "FOLDER_PATH";

                for (int i = 0; i < oFoldView.Count; i++)
                {
                    oPaths.Add(oFoldView[i]["FOLDER_PATH"] as String);
                }
            }
            return oPaths;
        }

        /// <summary>
        /// Makes T_WATCHFOLDER match watchFolders: missing paths are inserted, paths not in the
        /// list are deleted, paths present in both are left alone. A path listed twice makes
        /// oDict.Add throw ArgumentException.
        /// </summary>
        public void WriteWatchFolders(IList<String> watchFolders)
        {
            using (this.Lock())
            using (var trans = this.BeginTrans())
            {
                var oDict = new Dictionary<String, String>();
                DataTable oFold = T_WATCHFOLDER.Table;
                DataView vwFold = oFold.DefaultView;
                foreach (string folder in watchFolders)
                {
                    // DataView.Find needs a Sort on the view; this relies on the FOLDER_PATH sort
                    // that ReadWatchFolders leaves on DefaultView.
                    if (vwFold.Find(folder) < 0)
                    {
                        DataRow row = oFold.NewRow();
                        row["FOLDER_PATH"] = folder;
                        row["MODIFIED"] = row["CREATED"] = TableUtilitiy.CurrentTimestampStr();
                        row["SYNCHRONIZED"] = "";
                        oFold.Rows.Add(row);
                    }
                    // Every listed path, new or existing, goes into oDict so the pass below keeps
                    // it.
                    oDict.Add(folder, folder);
                }

                // 不要になったパスの削除
                foreach (DataRow row in oFold.Rows)
                {
                    // Rows added above pass because their paths are in oDict; deleted existing
                    // rows stay in Rows in the Deleted state, so the foreach is not disturbed.
                    if (!oDict.ContainsKey((string)row["FOLDER_PATH"]))
                    {
                        row.Delete();
                    }
                }

                T_WATCHFOLDER.Update();
                trans.Commit();
            }
        }
        #endregion

        public bool DeleteSyncFiles(ITargetDevice dev,
            ProgressDelegate progressCallback, FileSyncCallback problemCallback)
        {
            return true;
        }


        #region プレイリスト関係
        /// <summary>
        /// Fills workTable with the songs that belong to one device: entries of its playlists,
        /// songs picked by each of its smart playlists, and, in one combined pass, songs of smart
        /// playlists whose limit the whole library already fits. Each song is copied once with _0
        /// set to mode and TARGET_ID to the device; iSongCounts ORs together the playlist-type bits
        /// it was seen with, and the last pass writes that value into _1.
        /// </summary>
        private void setupTargetAllSongsTableCore(int iTargetID, int mode,
            DataTable workTable)
        {
            // iPlaylistCounts maps a live playlist name to its type bit; iSongCounts maps SONG_ID
            // to the OR of all bits seen for that song.
            var iPlaylistCounts = new Dictionary<String, int>();
            var iSongCounts = new Dictionary<String, int>();
            // BeginLoadData suspends notifications, index maintenance and constraints until
            // EndLoadData at the end.
            workTable.BeginLoadData();
            // Copies every writable column by name from the source row, overriding _0, _1 and
            // TARGET_ID, then accepts the row so it is Unchanged. The source is either a
            // T_PLAYLIST_SONG row or a master row, so both must provide every other writable
            // column of workTable.
            SubDelegate<DataTable, DataRow, int> copyRow = delegate(DataTable table, DataRow rowOrg, int playlistType)
            {
                DataRow row = table.NewRow();
                foreach (DataColumn col in table.Columns)
                {
                    // Read-only columns are skipped; assigning them would throw.
                    if (col.ReadOnly) continue;
                    if (col.ColumnName == "_0")
                    {
                        row[col] = mode;
                    }
                    else if (col.ColumnName == "_1")
                    {
                        row[col] = playlistType;
                    }
                    else if (col.ColumnName == "TARGET_ID")
                    {
                        row[col] = iTargetID;
                    }
                    else
                    {
                        row[col] = rowOrg[col.ColumnName];
                    }
                }
                table.Rows.Add(row);
                row.AcceptChanges();
            };

            // Four private views: the result table, a reusable master view for smart selection,
            // and two lookup views over playlists and entries.
            using (var vwPlaylist = new DataView())
            using (var vwSelect = new DataView())
            using (var vwPlaylistForFind = new DataView())
            using (var vwPlaylistSongForFind = new DataView())
            {
                vwPlaylist.Table = workTable;
                vwSelect.Table = this._T_SONG_MASTER.Table;
                vwPlaylistForFind.Table = this.T_PLAYLIST.Table;
                vwPlaylistSongForFind.Table = this.T_PLAYLIST_SONG.Table;

                // Library totals over the rows passing GenSongFilter, compared below with smart
                // playlist size and time limits.
                long iTotalDuration = 0, iTotalSize = 0;
                // Summed as long so large libraries do not overflow int.
                foreach (DataRow row in _T_SONG_MASTER.Table.Select(TableUtilitiy.GenSongFilter()))
                {
                    iTotalDuration += (int)row["DURATION"];
                    iTotalSize += (int)row["FILE_SIZE"];
                }

                //プレイリスト辞書を作る
                vwPlaylistForFind.Sort = "TARGET_ID";
                // Name-to-type map for the device's live playlists: 2 for plain, 4 when _DYN_MOD
                // is 0, 8 when it is 1; two live playlists with the same name would make Add
                // throw.
                foreach (DataRowView rowPlaylist in vwPlaylistForFind.FindRows((object)iTargetID))
                {
                    int iSync = (int)rowPlaylist["SYNC_ACTION"];
                    if (iSync == (int)SyncActions.Delete)
                        continue;
                    String pName = (String)rowPlaylist["PLAYLIST_NAME"];
                    // Plain playlist unless _DYN_MOD holds 0 or 1.
                    int plType = 2;
                    var _DYN_MOD = rowPlaylist["_DYN_MOD"];
                    if (!(_DYN_MOD is DBNull))
                    {
                        if ((int)_DYN_MOD == 0)
                            plType = 4;
                        else if ((int)_DYN_MOD == 1)
                            plType = 8;
                    }
                    iPlaylistCounts.Add(pName, plType);
                }

                // Entries on the device that pass the song filter; PLAYLIST_NAME is read from the
                // entry row itself.
                vwPlaylistSongForFind.RowFilter = TableUtilitiy.JoinConditions("and", new[]{
                    String.Format("TARGET_ID={0}", iTargetID),
                    TableUtilitiy.GenSongFilter(),
                });
                foreach (DataRowView drSong in vwPlaylistSongForFind)
                {
                    String pName = (String)drSong["PLAYLIST_NAME"];
                    String songID = (String)drSong["SONG_ID"];
                    // Type 1 when the entry's playlist name is not among the live playlists, e.g.
                    // one marked Delete.
                    int newPlaylistType = 1;
                    if (iPlaylistCounts.ContainsKey(pName))
                    {
                        newPlaylistType = iPlaylistCounts[pName];
                    }
                    // The first sighting copies the row; later sightings only OR in the type, e.g.
                    // a song in a plain playlist (2) and in a _DYN_MOD 0 playlist (4) ends as 6.
                    if (!iSongCounts.ContainsKey(songID))
                    {
                        iSongCounts.Add(songID, newPlaylistType);
                        copyRow(workTable, drSong.Row, newPlaylistType);
                    }
                    else
                    {
                        // No new row for a repeated song; only the bit set grows.
                        iSongCounts[songID] |= newPlaylistType;
                    }
                }

                // Re-sorted so FindRows can pick the device's playlists whose _DYN_MOD is 1.
                vwPlaylistForFind.Sort = "TARGET_ID, _DYN_MOD";
                var oFilters = new List<string>();
                // Each smart playlist is parsed from its _DYN_DAT text into rules, a filter and a
                // sort.
                foreach (DataRowView drPlaylist in vwPlaylistForFind.FindRows(new object[] { (object)iTargetID, (object)1 }))
                {
                    String pn = (String)drPlaylist["PLAYLIST_NAME"];
                    String dat = (String)drPlaylist["_DYN_DAT"];
                    var prop = SmartPlaylistFunction.FromString(dat);
                    var filter = SmartPlaylistFunction.GenFilterString(prop);
                    var oLimitType = prop.LimitType;
                    long limit = prop.LimitValue;
                    // Without ExceedLimit the playlist is treated as limited to 9999 songs, the
                    // same cap getLimitIterator applies.
                    if (!prop.ExceedLimit)
                    {
                        oLimitType = SmartPlaylistLimitType.Songs;
                        limit = 9999;
                    }
                    // Converts the limit and compares it with the library totals: GigaBytes falls
                    // through to MegaBytes, so 2 becomes 2*1024*1024 = 2097152, while MegaBytes 2
                    // becomes 2048, both compared with summed FILE_SIZE; Hours 2 becomes 7200 and
                    // Minutes 2 becomes 120, compared with summed DURATION. If the total fits, the
                    // filter joins oFilters and continue moves to the next playlist.
                    switch (oLimitType)
                    {
                        // goto case runs the next case's code after this multiplication.
                        case SmartPlaylistLimitType.GigaBytes:
                            limit *= 1024;
                            goto case SmartPlaylistLimitType.MegaBytes;
                        case SmartPlaylistLimitType.MegaBytes:
                            limit *= 1024;
                            if (iTotalSize <= limit)
                            {
                                oFilters.Add(filter);
                                continue;
                            }
                            break;
                        // Hours multiplies by 60 once here and once more in Minutes.
                        case SmartPlaylistLimitType.Hours:
                            limit *= 60;
                            goto case SmartPlaylistLimitType.Minutes;
                        case SmartPlaylistLimitType.Minutes:
                            limit *= 60;
                            if (iTotalDuration <= limit)
                            {
                                oFilters.Add(filter);
                                continue;
                            }
                            break;
                        // Compares the row count of the whole master table, not the GenSongFilter
                        // subset.
                        case SmartPlaylistLimitType.Songs:
                            if (vwSelect.Table.Rows.Count <= limit)
                            {
                                oFilters.Add(filter);
                                continue;
                            }
                            break;
                    }
                    // The library does not fit, so this playlist is selected on its own: its
                    // filter and sort go on the reused master view and getLimitIterator trims the
                    // sorted rows.
                    vwSelect.RowFilter = filter;
                    vwSelect.Sort = SmartPlaylistFunction.GenSortString(prop);
                    // Every song yielded gets bit 8, whether new or already present.
                    foreach (DataRowView rowPlayList in getLimitIterator(vwSelect, prop))
                    {
                        var songID = (String)rowPlayList["SONG_ID"];
                        if (!iSongCounts.ContainsKey(songID))
                        {
                            iSongCounts.Add(songID, 8);
                            copyRow(workTable, rowPlayList.Row, 8);
                        }
                        else
                        {
                            iSongCounts[songID] |= 8;
                        }
                    }
                }

                // Playlists that fit entirely are merged into one OR filter and read in a single
                // pass.
                if (0 < oFilters.Count)
                {
                    // An empty filter means no restriction, so one empty entry makes the combined
                    // selection the whole master table.
                    if (oFilters.Contains(String.Empty))
                    {
                        vwSelect.RowFilter = String.Empty;
                    }
                    else
                    {
                        vwSelect.RowFilter = TableUtilitiy.JoinConditions("or", oFilters.ToArray());
                    }
                    foreach (DataRowView row in vwSelect)
                    {
                        var songID = (String)row["SONG_ID"];
                        if (!iSongCounts.ContainsKey(songID))
                        {
                            iSongCounts.Add(songID, 8);
                            copyRow(workTable, row.Row, 8);
                        }
                        else
                        {
                            iSongCounts[songID] |= 8;
                        }
                    }
                }

                // Final pass over the result table: rows added in this call carry this device and
                // mode, so FindRows on that pair returns them.
                vwPlaylist.Table = workTable;
                vwPlaylist.RowFilter = String.Empty;
                vwPlaylist.Sort = "TARGET_ID, _0";
                
                // The matching rows are gathered into an array before any is edited.
                DataRow[] rows=new List<DataRowView>(vwPlaylist.FindRows(new object[]{
                    (object)iTargetID,
                    (object)mode})).Select(item => item.Row).ToArray();
                foreach(var row in rows)
                {
                    var songID = (String)row["SONG_ID"];
                    if (iSongCounts.ContainsKey(songID))
                    {
                        row.BeginEdit();
                        // Writes the accumulated bits, e.g. 2|8 = 10 for a song in a plain
                        // playlist that a smart playlist also picks.
                        row["_1"] = iSongCounts[(String)row["SONG_ID"]];
                        row.EndEdit();
                        row.AcceptChanges();
                    }
                }
            }

            // Accepting and ending the load here makes the whole table Unchanged and rebuilds its
            // indexes.
            workTable.AcceptChanges();
            workTable.EndLoadData();
        }
        /// <summary>
        /// Builds a snapshot for the target and playlist with optional artist and album filters,
        /// then returns a TableView over the snapshot table carrying the filtered view's RowFilter
        /// and no sort. The caller owns the view and should dispose it, which also disposes the
        /// snapshot table.
        /// </summary>
        public DataView CreateCustomFilteredView(UInt32 targetID, string playlistName, string[] artistNames, string[] albumNames)
        {
            using (Lock())
            {
                var oParam = new SongSelectParams();
                oParam.TargetDevice = targetID;
                if (playlistName != null)
                {
                    oParam.PlaylistName = playlistName;
                }
                var oFilter = new SongFilterParams();
                if (artistNames != null)
                {
                    oFilter.ArtistNames.AddRange(artistNames);
                }
                if (albumNames != null)
                {
                    oFilter.AlbumNames.AddRange(albumNames);
                }
                // A new snapshot per call; its table becomes owned by the TableView below.
                var oSnapShot = CreateSnapshot();
                this.SelectSnapshot(oSnapShot, oParam, oFilter);

                // The view shares the snapshot's table, not a copy of it.
                var oView = new TableView(
                    oSnapShot.SnapshotTable);
                oView.RowFilter = oSnapShot.FilteredView.RowFilter;
                // No sort, so rows follow the snapshot table's own order, which
                // selectSnapshot_Core built from sorted selections.
                oView.Sort = string.Empty;

                return oView;
            }
        }

        /// <summary>
        /// DataView that owns its table. Because IDisposable is re-implemented explicitly, a using
        /// block or a cast to IDisposable runs the method below and disposes the table; calling
        /// Dispose() on a variable typed DataView runs only the base method.
        /// </summary>
        public class TableView
            : DataView, IDisposable
        {
            public TableView(DataTable table)
                : base(table)
            {
            }
            /// <summary>
            /// Detaches the table from the view, disposes the table, then disposes the view itself.
            /// </summary>
            void IDisposable.Dispose()
            {
                DataTable tbl = this.Table;
                this.Table = null;
                tbl.Dispose();
                base.Dispose();
            }
        }
        /// <summary>
        /// Yields rows of an already sorted view up to a smart playlist's limit, never more than
        /// 9999. Without ExceedLimit only that cap applies; a Songs limit stops after LimitValue
        /// rows; size and time limits add FILE_SIZE or DURATION in order and stop at the first row
        /// that would pass the limit. A limit type outside the handled ones yields nothing.
        /// </summary>
        protected static IEnumerable<DataRowView> getLimitIterator(DataView view, SmartPlaylistProperty dynProp)
        {
            // No ExceedLimit: the first 9999 rows, whatever LimitType says.
            if (!dynProp.ExceedLimit)
            {
                for (int i = 0; i < view.Count && i<9999; i++)
                {
                    yield return view[i];
                }
            }
            else if (dynProp.LimitType == SmartPlaylistLimitType.Songs)
            {
                // Songs limit: stops at LimitValue rows or 9999, whichever is reached first.
                for (int i = 0; i < view.Count && i < dynProp.LimitValue && i<9999; i++)
                {
                    yield return view[i];
                }
            }
            else
            {
                string sColumn = string.Empty;
                long limit = 0;

                // Picks the column and the limit: Minutes 3 gives 180 and Hours 2 gives 7200
                // against DURATION; MegaBytes 5 gives 5242880 and GigaBytes 1 gives 1073741824
                // against FILE_SIZE.
                switch(dynProp.LimitType)
                {
                    case SmartPlaylistLimitType.Minutes:
                        sColumn = "DURATION";
                        limit = dynProp.LimitValue * 60L;
                        break;
                    case SmartPlaylistLimitType.Hours:
                        sColumn = "DURATION";
                        limit = dynProp.LimitValue * 60L * 60L;
                        break;
                    case SmartPlaylistLimitType.MegaBytes:
                        sColumn = "FILE_SIZE";
                        limit = dynProp.LimitValue * 1024L * 1024L;
                        break;
                    case SmartPlaylistLimitType.GigaBytes:
                        sColumn = "FILE_SIZE";
                        limit = dynProp.LimitValue * 1024L * 1024L * 1024L;
                        break;
                    default:
                        yield break;
                }

                // Running total of the chosen column over rows already yielded.
                long sum = 0;
                for (int i = 0; i < view.Count && i<9999; i++)
                {
                    DataRowView row = view[i];
                    long now = (int)row[sColumn];
                    // Stops at the first row that would pass the limit, even if later smaller rows
                    // would fit, e.g. limit 300 with durations 200, 150 and 90 yields only the
                    // first row.
                    if (limit < sum + now)
                    {
                        break;
                    }
                    yield return row;
                    sum += now;
                }
            }
        }

        /// <summary>
        /// Same limit rules for a sequence of rows, using a per-row cost: 1 per row for song
        /// counts, otherwise DURATION or FILE_SIZE. The Songs limit is the smaller of LimitValue
        /// and 9999; size and time limits have no 9999 row cap here, and a limit type outside the
        /// switch keeps the 9999-row count.
        /// </summary>
        protected static IEnumerable<DataRow> getLimitIterator(IEnumerable<DataRow> rows, SmartPlaylistProperty dynProp)
        {
            long sum = 0;
            long limit = 9999;
            // Default cost of 1 per row, so the limit counts rows unless a case below replaces it.
            var getCurrentValue = new FunctionDelegate<long, DataRow>(row => 1);

            // Without ExceedLimit the default of 9999 rows stays.
            if (dynProp.ExceedLimit)
            {
                switch(dynProp.LimitType)
                {
                    case SmartPlaylistLimitType.Songs:
                        if(dynProp.LimitValue < limit){
                            limit = dynProp.LimitValue;
                        }
                        break;
                    case SmartPlaylistLimitType.Minutes:
                        limit = dynProp.LimitValue * 60L;
                        getCurrentValue = row => (int)row["DURATION"];
                        break;
                    case SmartPlaylistLimitType.Hours:
                        limit = dynProp.LimitValue * 60L * 60L;
                        getCurrentValue = row => (int)row["DURATION"];
                        break;
                    case SmartPlaylistLimitType.MegaBytes:
                        limit = dynProp.LimitValue * 1024L * 1024L;
                        getCurrentValue = row => (int)row["FILE_SIZE"];
                        break;
                    case SmartPlaylistLimitType.GigaBytes:
                        limit = dynProp.LimitValue * 1024L * 1024L * 1024L;
                        getCurrentValue = row => (int)row["FILE_SIZE"];
                        break;
                }
            }

            // The input is consumed lazily; rows past the limit are never read.
            foreach (DataRow row in rows)
            {
                // The cost is added before the test, so with a Songs limit of 3 the fourth row
                // makes the sum 4, which is above 3, and the loop ends after three rows.
                sum += getCurrentValue(row);
                if (limit < sum)
                {
                    break;
                }
                yield return row;
            }

        }
        #endregion

        #region 楽曲
        /// <summary>
        /// Finds a T_PLAYLIST row by target and name through a view sorted on both, or returns
        /// null; rows marked Delete are not excluded, unlike getPlaylistID.
        /// </summary>
        private DataRow getPlaylistTableRow(uint targetID, String playlistName)
        {
            using (var viewFind = new DataView())
            {
                viewFind.Table = T_PLAYLIST.Table;
                viewFind.Sort = "TARGET_ID, PLAYLIST_NAME";
                // The key array follows the Sort order: target ID as int, then name.
                var findIndex=viewFind.Find(new object[]{(int)targetID, (String)playlistName});
                if (0 <= findIndex)
                {
                    return viewFind[findIndex].Row;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds a RowFilter from a search mask and name lists. Each set bit of searchColumn
        /// selects the master table column at that position, bit 0 for column 0, and adds a like
        /// '%keyword%' test on it; tests are ORed in parentheses. Artist names are ORed, album
        /// names are ORed, and the groups are joined with and.
        /// </summary>
        protected string finalFilterString(String[] artistNames, String[] albumNames,
            SearchColumn searchColumn, String searchKeyword)
        {
            LsStr oQuery = new LsStr();
            if (searchColumn != SearchColumn.None && searchKeyword != string.Empty)
            {
                LsStr oFind = new LsStr();
                DataColumnCollection cols = this._T_SONG_MASTER.Table.Columns;
                // Example: a mask of 5 (binary 101) tests columns 0 and 2; each matched bit is
                // cleared with ^=, so the loop ends once none remain, and bits past the last
                // column are ignored.
                UInt64 i = (UInt64)searchColumn;
                UInt64 j = 1;
                // j moves one bit left per column, so at most 64 columns can be addressed.
                for (int index = 0; index < cols.Count; index++, j <<= 1)
                {
                    if (i == 0)
                    {
                        break;
                    }

                    DataColumn col = cols[index];

                    // Non-string columns are converted to string with Convert before the like
                    // test, so numbers can be matched as text.
                    if ((i & j) != 0)
                    {
                        // 文字列項目なら、like検索。文字列以外はConvert関数で文字列に変換してからlike検索
                        if (col.DataType == typeof(string))
                        {
                            oFind.Add(String.Format("{0} like '%{1}%'", cols[index].ColumnName, TableUtilitiy.dbEsc(searchKeyword, true)));
                        }
                        else
                        {
                            oFind.Add(String.Format("Convert({0}, 'System.String') like '%{1}%'", cols[index].ColumnName, TableUtilitiy.dbEsc(searchKeyword, true)));
                        }
                        i ^= j;
                    }
                }
                if (0 < oFind.Count)
                {
                    // The parentheses keep the OR group separate from the AND join below.
                    oQuery.Add(String.Format("({0})", String.Join(" or ", oFind.ToArray())));
                }
            }
            // Null or empty lists add no condition.
            if (artistNames != null && 0 < artistNames.Length)
            {
                LsStr oFilters = new LsStr();
                foreach (string artist in artistNames)
                {
                    oFilters.Add(String.Format("ARTIST_NAME = '{0}'", TableUtilitiy.dbEsc(artist, false)));
                }
                oQuery.Add(TableUtilitiy.JoinConditions("or", oFilters.ToArray()));
            }
            if (albumNames != null && 0 < albumNames.Length)
            {
                LsStr oFilters = new LsStr();
                foreach (string album in albumNames)
                {
                    oFilters.Add(String.Format("ALBUM_NAME = '{0}'", TableUtilitiy.dbEsc(album, false)));
                }
                oQuery.Add(TableUtilitiy.JoinConditions("or", oFilters.ToArray()));
            }
            // Joined with and; with no groups the result comes from JoinConditions with an empty
            // array.
            return TableUtilitiy.JoinConditions("and", oQuery.ToArray()); 
        }
        /// <summary>
        /// ID of the first playlist on the target with this name that is not marked Delete, or an
        /// empty string.
        /// </summary>
        private String getPlaylistID(UInt32 targetID, String playlistName)
        {
            DataTable tbl = this.T_PLAYLIST.Table;
            var vw = tbl.DefaultView;
            using (TableUtilitiy.SaveViewParam(vw))
            {
                // The name is escaped with dbEsc before it goes inside quotes; the filter is
                // applied to the shared DefaultView inside SaveViewParam.
                vw.RowFilter = String.Format("TARGET_ID={0} and PLAYLIST_NAME='{1}' and SYNC_ACTION <> {2}"
                    , (int)targetID
                    , TableUtilitiy.dbEsc(playlistName,false)
                    , (int)SyncActions.Delete);
                if (0 < vw.Count)
                {
                    return (String)vw[0]["PLAYLIST_ID"];
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Cached DataView over the master table sorted by SONG_ID, created on first call; a
        /// DataView follows its table, so later row changes are visible through it.
        /// </summary>
        protected DataView getSongDataViewForFind()
        {
            var view = _view_T_SONG_MASTER;
            if (view == null)
            {
                view = new DataView();
                //並べ順は、SONG_IDの昇順
                var malib = this._T_SONG_MASTER;
                view.Table = malib.Table;
                view.Sort = "SONG_ID";
                this._view_T_SONG_MASTER = view;
            }
            return view;
        }
        /// <summary>
        /// Index in the cached view of a row with this SONG_ID, or -1 when there is none.
        /// </summary>
        protected int findSongByID(String songID)
        {
            DataView view = this.getSongDataViewForFind();
            return view.Find(new object[] { songID });
        }

        /// <summary>
        /// Copies the master columns into a new SongInfo through the typed Row wrapper. A FILE_DATE
        /// that cannot be parsed is logged and becomes DateTime's default; PICT_ID becomes the
        /// picture contents from T_PICT or null; SONGATT is read from T_SONGATT by song ID.
        /// </summary>
        protected ISongInfo songFromRow(DataRow row)
        {
            var info = new SongInfo();

            // Typed wrapper over the untyped row, giving property access to the columns.
            var trow = new Database.DataTables.T_SONG_MASTER.Row(row);
            info.SONG_ID = trow.SONG_ID;
            info.ALBUM_NAME = trow.ALBUM_NAME;
            info.ALBUM_TRACK = trow.ALBUM_TRACK;
            info.ARTIST_NAME = trow.ARTIST_NAME;
            info.AUTHOR_NAME = trow.AUTHOR_NAME;
            info.BIT_RATE = trow.BIT_RATE;
            info.COMPOSER_NAME = trow.COMPOSER_NAME;
            info.CONDUCTOR_NAME = trow.CONDUCTOR_NAME;
            info.DESCRIPTION = trow.DESCRIPTION;
            info.DURATION = trow.DURATION;
            info.ENC_TYPE = trow.ENC_TYPE;
            // Parse failure is logged and replaced, so one bad date does not stop the read.
            try
            {
                info.FILE_DATE = trow.FILE_DATE.ParseSOLBETORDateTime();
            }
            catch (Exception e)
            {
                ExceptionLog.Write(e, "songFromRow");
                info.FILE_DATE = new DateTime();
            }
            info.FILE_DIR = new ManagedFilePath(trow.IMPORT_FOLDER);
            info.FILE_EXT = trow.FILE_EXT;
            info.FILE_NAME = trow.FILE_NAME;
            info.FILE_SIZE = trow.FILE_SIZE;
            info.GENRE_NAME = trow.GENRE_NAME;
            info.IS_PROTECTED = trow.IS_PROTECTED;
            info.IS_VBR = trow.IS_VBR;
            // Looks up the stored picture ID in T_PICT; no matching row gives null.
            info.PICT_ID = findPicture(trow.PICT_ID);
            info.PUBLISHER = trow.PUBLISHER;
            info.SAMPLE_BIT = trow.SAMPLE_BIT;
            info.SAMPLE_CH = trow.SAMPLE_CH;
            info.SAMPLE_RATE = trow.SAMPLE_RATE;
            info.SONG_NAME = trow.SONG_NAME;
            info.USER_RATING = trow.USER_RATING;
            info.WRITER_NAME = trow.WRITER_NAME;
            info.YEAR = trow.YEAR;
            // Attributes are read by the ID just copied into info.
            info.SONGATT = findAttributes(info.SONG_ID);
            info.ALBUM_ARTIST_NAME = trow.ALBUM_ARTIST_NAME;

            return info;
        }

        /// <summary>
        /// Writes only the fields selected by mask. The picture is stored by UniqueID, or an empty
        /// string for none. When artist or album is selected, TARGET_FOLDER is recomputed from
        /// info's artist and album together, e.g. "MyMusic/Artist/Album/". FILE_DATE is stored as
        /// UTC text in yyyy-MM-dd HH:mm:ss form.
        /// </summary>
        public void songToRow(DataRow row, UpdateSongsMask mask, ISongInfo info)
        {
            var oRow = new Database.DataTables.T_SONG_MASTER.Row(row);
            var oSong = info;

            if ((mask & UpdateSongsMask.ALBUM_NAME) != 0) oRow.ALBUM_NAME = oSong.ALBUM_NAME;
            if ((mask & UpdateSongsMask.ALBUM_TRACK) != 0) oRow.ALBUM_TRACK = oSong.ALBUM_TRACK;
            if ((mask & UpdateSongsMask.ARTIST_NAME) != 0) oRow.ARTIST_NAME = oSong.ARTIST_NAME;
            if ((mask & UpdateSongsMask.GENRE_NAME) != 0) oRow.GENRE_NAME = oSong.GENRE_NAME;
            // A null picture stores an empty ID, which updateSongsCore and deleteNoUsePicture
            // treat as no picture.
            if ((mask & UpdateSongsMask.PICT_ID) != 0)
            {
                if (oSong.PICT_ID != null)
                {
                    oRow.PICT_ID = oSong.PICT_ID.UniqueID;
                }
                else
                {
                    oRow.PICT_ID = "";
                }
            }
            if ((mask & UpdateSongsMask.SONG_ID) != 0) oRow.SONG_ID = oSong.SONG_ID;
            if ((mask & UpdateSongsMask.SONG_NAME) != 0) oRow.SONG_NAME = oSong.SONG_NAME;
            if ((mask & UpdateSongsMask.USER_RATING) != 0) oRow.USER_RATING = oSong.USER_RATING;
            if ((mask & UpdateSongsMask.YEAR) != 0) oRow.YEAR = oSong.YEAR;
            // Both names come from info even when only one bit is set, so the folder always
            // reflects the pair passed in.
            if ((mask & (UpdateSongsMask.ARTIST_NAME | UpdateSongsMask.ALBUM_NAME)) != 0)
                oRow.TARGET_FOLDER = genDirName(info.ARTIST_NAME, info.ALBUM_NAME);
            if ((mask & UpdateSongsMask.AUTHOR_NAME) != 0) oRow.AUTHOR_NAME = oSong.AUTHOR_NAME;
            if ((mask & UpdateSongsMask.BIT_RATE) != 0) oRow.BIT_RATE = oSong.BIT_RATE;
            if ((mask & UpdateSongsMask.COMPOSER_NAME) != 0) oRow.COMPOSER_NAME = oSong.COMPOSER_NAME;
            if ((mask & UpdateSongsMask.CONDUCTOR_NAME) != 0) oRow.CONDUCTOR_NAME = oSong.CONDUCTOR_NAME;
            if ((mask & UpdateSongsMask.DESCRIPTION) != 0) oRow.DESCRIPTION = oSong.DESCRIPTION;
            if ((mask & UpdateSongsMask.DURATION) != 0) oRow.DURATION = oSong.DURATION;
            if ((mask & UpdateSongsMask.ENC_TYPE) != 0) oRow.ENC_TYPE = oSong.ENC_TYPE;
            // ToUniversalTime shifts a Local value by the machine's offset and treats an
            // Unspecified value as local; a Utc value is unchanged.
            if ((mask & UpdateSongsMask.FILE_DATE) != 0) oRow.FILE_DATE = String.Format("{0:yyyy'-'MM'-'dd' 'HH':'mm':'ss}", oSong.FILE_DATE.ToUniversalTime());
            // Stored as the managed path string, which GetFileDateTimeDictionary and export later
            // combine with FILE_NAME.
            if ((mask & UpdateSongsMask.IMPORT_FOLDER) != 0) oRow.IMPORT_FOLDER = oSong.FILE_DIR.ManagedPath;
            if ((mask & UpdateSongsMask.FILE_EXT) != 0) oRow.FILE_EXT = oSong.FILE_EXT;
            if ((mask & UpdateSongsMask.FILE_NAME) != 0) oRow.FILE_NAME = oSong.FILE_NAME;
            if ((mask & UpdateSongsMask.FILE_SIZE) != 0) oRow.FILE_SIZE = oSong.FILE_SIZE;
            if ((mask & UpdateSongsMask.IS_PROTECTED) != 0) oRow.IS_PROTECTED = oSong.IS_PROTECTED;
            if ((mask & UpdateSongsMask.IS_VBR) != 0) oRow.IS_VBR = oSong.IS_VBR;
            if ((mask & UpdateSongsMask.PUBLISHER) != 0) oRow.PUBLISHER = oSong.PUBLISHER;
            if ((mask & UpdateSongsMask.SAMPLE_BIT) != 0) oRow.SAMPLE_BIT = oSong.SAMPLE_BIT;
            if ((mask & UpdateSongsMask.SAMPLE_CH) != 0) oRow.SAMPLE_CH = oSong.SAMPLE_CH;
            if ((mask & UpdateSongsMask.SAMPLE_RATE) != 0) oRow.SAMPLE_RATE = oSong.SAMPLE_RATE;
            if ((mask & UpdateSongsMask.WRITER_NAME) != 0) oRow.WRITER_NAME = oSong.WRITER_NAME;
            if ((mask & UpdateSongsMask.ALBUM_ARTIST_NAME) != 0) oRow.ALBUM_ARTIST_NAME = oSong.ALBUM_ARTIST_NAME;
        }

        /// <summary>
        /// Collects a song's T_SONGATT rows from the cached SONG_ID-sorted view, starting at Find's
        /// index and walking forward while SONG_ID matches. Values are read from INT_VALUE1 and
        /// STR_VALUE1 onward until the first null column, so a gap ends the list, e.g. INT_VALUE1
        /// 5, INT_VALUE2 null, INT_VALUE3 7 gives [5].
        /// </summary>
        protected ISongAttributes findAttributes(string songID)
        {
            var atts = new SongAttributes();

            // 属性を探す
            using (this.Lock())
            {
                // 属性のレコードを探す
                DataView vwFindSongAttr = this.getSongAttForFind();
                // -1 means the song has no attributes, and an empty collection is returned.
                int iAtt = vwFindSongAttr.Find(songID);

                if (iAtt < 0) return atts;

                // The walk ends at the end of the view or at the first row of another song.
                for (int iRes = 0; (iAtt + iRes) < vwFindSongAttr.Count; iRes++)
                {
                    DataRow rowAtt = vwFindSongAttr[iAtt + iRes].Row;
                    if ((string)rowAtt["SONG_ID"] != songID)
                        break;
                    var att = new SongAttribute();
                    att.ATT_ID = (int)rowAtt["ATT_ID"];
                    att.ATT_SUB_ID = (int)rowAtt["ATT_SUB_ID"];
                    // At most five values of each kind are read.
                    for (int i = 1; i <= 5; i++)
                    {
                        String key = String.Format("INT_VALUE{0}", i);
                        if (rowAtt.IsNull(key)) break;
                        att.INT_VALUE.Add((int)rowAtt[key]);
                    }
                    for (int i = 1; i <= 5; i++)
                    {
                        String key = String.Format("STR_VALUE{0}", i);
                        if (rowAtt.IsNull(key)) break;
                        att.STR_VALUE.Add((string)rowAtt[key]);
                    }
                    atts.Add(att);
                }
                return atts;
            }
        }
        // 別スレッドで動作するので二重登録されないようにすべし
        public void updateSongsCore(IList<String> songIDs, UpdateSongsMask mask,
            ISongInfo info, bool bReCreate)
        {
            // A None mask returns before locking. Otherwise each song is located by SONG_ID,
            // rejected if missing or marked Delete, overwritten with the masked fields and
            // written; unused old pictures are removed afterwards. Master, picture and attribute
            // updates are suspended during this and resumed together in one transaction in
            // finally.
            if (mask == UpdateSongsMask.None) return;

            // Kept in a local so the finally block resumes the same accessor it suspended.
            var ms = _T_SONG_MASTER;
            using (this.Lock())
            {
                try
                {
                    var pictIDs = new Dictionary<String, String>();

                    // ここからテーブルの更新を止める
                    ms.SuspendUpdate();
                    T_PICT.SuspendUpdate();
                    T_SONGATT.SuspendUpdate();

                    // 追加する画像を先に登録しておく
                    if ((mask & UpdateSongsMask.PICT_ID) != 0 && info.PICT_ID != null)
                    {
                        // The new picture is stored before any row names it.
                        this.addPicture(info.PICT_ID);
                    }

                    using (var songView = new DataView())
                    {
                        songView.Table = ms.Table;
                        songView.Sort = "SONG_ID";

                        // 対象となるレコードを探す
                        foreach (String songID in songIDs)
                        {
                            // Throws on the first missing or deleted ID; songs earlier in the list
                            // have already been edited in memory, and the finally block still
                            // resumes and commits.
                            int iRow = songView.Find(songID);
                            if (iRow < 0)
                            {
                                throw new MusicRecordException(
                                    this._databasePath,
                                    songView.Table.TableName,
                                    MusicRecordException.ErrorType.RecordNotFound,
                                    string.Format("SONG_ID='{0}' not found.", songID));
                            }
                            // A DataRowView; edits through it are grouped by BeginEdit and EndEdit
                            // below.
                            var masterRow = songView[iRow];
                            // Rows marked Delete are reported as not found, the same as missing
                            // ones.
                            if ((int)masterRow["SYNC_ACTION"] == (int)SyncActions.Delete)
                            {
                                throw new MusicRecordException(
                                    this._databasePath,
                                    songView.Table.TableName,
                                    MusicRecordException.ErrorType.RecordNotFound,
                                    string.Format("SONG_ID='{0}' not found.", songID));
                            }

                            // 元の画像を覚えておく
                            String oldPictID = (string)masterRow["PICT_ID"];

                            masterRow.BeginEdit();

                            // 指定されたデータを書き込む
                            this.songToRow(masterRow.Row, mask, info);

                            // 不要になった画像を調べる
                            if ((mask & UpdateSongsMask.PICT_ID) != 0)
                            {
                                // The old ID is queued for the unused check only when it changes,
                                // e.g. A to B or A to none; the dictionary keeps each ID once.
                                String newPictID = info.PICT_ID != null ? info.PICT_ID.UniqueID : "";
                                if (oldPictID != newPictID && oldPictID != "" && !pictIDs.ContainsKey(oldPictID))
                                {
                                    pictIDs.Add(oldPictID, oldPictID);
                                }
                            }

                            masterRow["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                            // Re-creation sets CREATED to the new MODIFIED value and replaces the
                            // attribute set; ordinary updates keep CREATED and leave attributes
                            // alone.
                            if (bReCreate) masterRow["CREATED"] = masterRow["MODIFIED"];
                            if (bReCreate)
                            {
                                // 再生成の場合、属性の入れ替えを行う
                                // （再生成以外では、属性情報は変更しない）
                                this.replaceAttributes((uint)(int)masterRow["TARGET_ID"], songID, info.SONGATT);
                            }
                            masterRow.EndEdit();
                            // Update is called per song while the accessor is suspended.
                            ms.Update();
                        }
                    }

                    // Old pictures are checked after every song is rewritten, so a picture still
                    // named by another song in the list is kept.
                    foreach (var pictID in pictIDs.Keys)
                        this.deleteNoUsePicture(pictID);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    System.Diagnostics.Trace.WriteLine(e.StackTrace);
                    throw;
                }
                finally
                {
                    // Resumes all three accessors even after an exception, inside a transaction;
                    // failures there are traced and Commit still runs, and an exception from the
                    // try block is rethrown after this block.
                    using (var trans = this.BeginTrans())
                    {
                        // ここで「キュー」に溜じった分がまとめて処理される
                        // 通常使用ではQueueはからになっている
                        try
                        {
                            ms.ResumeUpdate(true);
                            T_PICT.ResumeUpdate(true);
                            T_SONGATT.ResumeUpdate(true);
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine(e.Message);
                            System.Diagnostics.Trace.WriteLine(e.StackTrace);
                        }

                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Cuts to 35 characters before SafeFileName runs, e.g. a 50-character title keeps its
        /// first 35; the limit applies before any character is replaced.
        /// </summary>
        protected static String safeFileName(String name)
        {
            if (35 < name.Length) name = name.Substring(0, 35);
            name = name.SafeFileName();
            return name;
        }
        /// <summary>
        /// Folder path "MyMusic/artist/album/" with forward slashes and a trailing slash, each name
        /// passed through safeFileName.
        /// </summary>
        protected String genDirName(String artist, String album)
        {
            artist = safeFileName(artist);
            album = safeFileName(album);
            // The trailing slash means a file name can be appended directly.
            String path = String.Format("{0}/{1}/{2}/", "MyMusic", artist, album);
            return path;
        }

        // 属性リストを置き換える
        protected void replaceAttributes(uint targetID, string songID, ISongAttributes atts)
        {
            // Makes a song's attribute set equal to atts: each given attribute is inserted or
            // updated through setSongAttCore, then every other T_SONGATT row of the song is
            // deleted. Keys are "ATT_ID-ATT_SUB_ID", e.g. "1004-1"; a pair given twice makes
            // Dictionary.Add throw.
            using (Lock())
            using (var transaction = BeginTrans())
            {
                // Keys of the attributes to keep.
                var indexes = new Dictionary<String, int[]>();
                foreach (var att in atts)
                {
                    String key = String.Format("{0}-{1}", att.ATT_ID, att.ATT_SUB_ID);
                    indexes.Add(key, new int[] { att.ATT_ID, att.ATT_SUB_ID });

                    this.setSongAttCore(songID, att.ATT_ID, att.ATT_SUB_ID, att.INT_VALUE, att.STR_VALUE);
                }

                using (var viewForRemove = new DataView())
                {
                    viewForRemove.Table = (DataTable)this.T_SONGATT.Table;
                    viewForRemove.Sort = "SONG_ID";
                    int iRow = viewForRemove.Find(songID);
                    // Deleted rows leave the sorted view, so iRow stays put after a Delete and
                    // advances only past a row that is kept.
                    while (0 <= iRow && iRow < viewForRemove.Count)
                    {
                        var row = viewForRemove[iRow];
                        if (songID != (string)row["SONG_ID"]) break;
                        String key = String.Format("{0}-{1}", (int)row["ATT_ID"], (int)row["ATT_SUB_ID"]);
                        if (!indexes.ContainsKey(key))
                        {
                            row.Delete();
                        }
                        else
                        {
                            iRow++;
                        }
                    }
                }

                transaction.Commit();
            }
        }
        #endregion

        #region 画像
        /// <summary>
        /// Stores a picture once: null or an ID already in T_PICT returns early. Width and height
        /// come from decoding the bytes into a Bitmap, which is disposed after the row is written.
        /// </summary>
        protected void addPicture(IPictureContents pict)
        {
            if (pict == null)
                return;

            // 既に登録されている画像なら何もせずに終わる
            IPictureContents oldPict = this.findPicture(pict.UniqueID);
            if (oldPict != null)
                return;

            // 大きさを調べる
            Bitmap bmp = pict.CreateBitmap();

            // 登録する
            DataTable tbl = this.T_PICT.Table;
            // The row is filled with the decoded size, the content metadata and the raw bytes with
            // their length.
            DataRow row = tbl.NewRow();
            row["PICT_ID"] = pict.UniqueID;
            row["PICT_WIDTH"] = bmp.Width;
            row["PICT_HEIGHT"] = bmp.Height;
            row["CONTENT_TYPE"] = pict.ContentType;
            row["DESCRIPTION"] = pict.Description;
            row["PICT_TYPE"] = pict.PictureType;
            row["PICT_SIZE"] = pict.Bytes.Length;
            row["PICT_DATA"] = pict.Bytes;
            row["CREATED"] = row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
            tbl.Rows.Add(row);
            // Written right away, so later lookups by ID find the picture.
            T_PICT.Update();
            if (bmp != null)
            {
                bmp.Dispose();
                bmp = null;
            }
        }
        /// <summary>
        /// Removes a T_PICT row only when no master song and no picture-list row on any target
        /// names the ID. Returns true when it reached the delete, even if T_PICT held no such row;
        /// a null or empty ID returns false.
        /// </summary>
        protected bool deleteNoUsePicture(String pictureID)
        {
            if (pictureID == null || pictureID == "")
            {
                return false;
            }

            // T_SONGMASTERから検索
            DataRow[] rows = null;
            // Any song still naming the picture keeps it.
            rows = this._T_SONG_MASTER.Table.Select(String.Format("{0}='{1}'", "PICT_ID", pictureID));
            if (0 < rows.Length) return false;

            // T_PLAYLIST_PICTLISTから検索
            rows = T_PICT_LIST.Table.Select(String.Format("{0}='{1}'", "PICT_ID", pictureID));
            // Any artwork list still naming the picture keeps it.
            if (0 < rows.Length) return false;

            // どこからも参照されていないので削除
            foreach (DataRow row in T_PICT.Table.Select(String.Format("{0}='{1}'", "PICT_ID", pictureID)))
            {
                row.Delete();
            }
            // Written even when no T_PICT row matched.
            T_PICT.Update();

            return true;
        }
        /// <summary>
        /// Adds, changes or deletes one attribute (songID, attID, subID). With no existing row, a
        /// row is added only if a value is given, with TARGET_ID 0. With a row and no values, the
        /// row is deleted. Otherwise it is rewritten only when a value differs, and all five slots
        /// are set, unused ones to DBNull. T_SONGATT.Update runs on every call.
        /// </summary>
        protected void setSongAttCore(String songID, int attID, int subID,
            IList<int> intValues, IList<string> strValues)
        {
            // Null lists are treated as empty, so null for both means delete.
            if (intValues == null) intValues = new int[] { };
            if (strValues == null) strValues = new string[] { };

            using (this.Lock())
            {
                // The shared cached view sorted by SONG_ID; Find gives a start index for the walk
                // below.
                DataView vwToCheck = this.getSongAttForFind();
                int index = vwToCheck.Find(songID);
                bool bExist = false;
                DataRow foundRow = null;
                // Walks forward while SONG_ID matches, looking for the ATT_ID and ATT_SUB_ID pair;
                // on a match index stays on that row for the Delete below.
                for (; 0 <= index && index < vwToCheck.Count; index++)
                {
                    foundRow = vwToCheck[index].Row;
                    if ((string)foundRow["SONG_ID"] != songID)
                    {
                        break;
                    }
                    else if ((int)foundRow["ATT_ID"] == attID && (int)foundRow["ATT_SUB_ID"] == subID)
                    {
                        bExist = true;
                        break;
                    }
                }

                // No row yet: nothing is added when both lists are empty.
                if (!bExist)
                {
                    if (0 < intValues.Count || 0 < strValues.Count)
                    {
                        // Values fill INT_VALUEn and STR_VALUEn in order, n starting at 1.
                        DataRow row = vwToCheck.Table.NewRow();
                        row["SONG_ID"] = songID;
                        row["ATT_ID"] = attID;
                        row["ATT_SUB_ID"] = subID;
                        row["TARGET_ID"] = 0;
                        if (intValues != null)
                        {
                            for (int i = 0; i < intValues.Count; i++)
                            {
                                String attkey = String.Format("INT_VALUE{0}", i + 1);
                                row[attkey] = intValues[i];
                            }
                        }
                        if (strValues != null)
                        {
                            for (int i = 0; i < strValues.Count; i++)
                            {
                                String attkey = String.Format("STR_VALUE{0}", i + 1);
                                row[attkey] = strValues[i];
                            }
                        }
                        row["CREATED"] = row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();

                        vwToCheck.Table.Rows.Add(row);
                    }
                }
                else
                {
                    // Both lists empty deletes the found row.
                    if (intValues.Count == 0 && strValues.Count == 0)
                    {
                        vwToCheck.Delete(index);
                    }
                    else
                    {
                        // Becomes true on the first slot that differs.
                        bool bModified = false;
                        DataRow rowFound = foundRow;
                        // Compares all five slots: a given value that differs from or is missing
                        // in the row marks a change, and a stored value where none is given also
                        // does, e.g. ints [3] over a row holding INT_VALUE1 3 and INT_VALUE2 4
                        // counts as changed.
                        for (int i = 0; i < 5; i++)
                        {
                            String attkey = String.Format("INT_VALUE{0}", i + 1);
                            String strkey = String.Format("STR_VALUE{0}", i + 1);

                            if (i < intValues.Count)
                            {
                                if (rowFound.IsNull(attkey))
                                {
                                    bModified = true;
                                    break;
                                }
                                else if ((int)rowFound[attkey] != intValues[i])
                                {
                                    bModified = true;
                                    break;
                                }
                            }
                            else if (!rowFound.IsNull(attkey))
                            {
                                // A stored value with no matching given value also counts as a
                                // change.
                                bModified = true;
                            }
                            if (i < strValues.Count)
                            {
                                if (rowFound.IsNull(strkey))
                                {
                                    bModified = true;
                                    break;
                                }
                                else if ((string)rowFound[strkey] != strValues[i])
                                {
                                    bModified = true;
                                    break;
                                }
                            }
                            else if (!rowFound.IsNull(strkey))
                            {
                                bModified = true;
                            }
                        }
                        // Only a changed row is edited, so MODIFIED moves only on a real change.
                        if (bModified)
                        {
                            rowFound.BeginEdit();
                            for (int i = 0; i < 5; i++)
                            {
                                if (intValues == null) intValues = new int[] { };
                                if (strValues == null) strValues = new string[] { };

                                String attkey = String.Format("INT_VALUE{0}", i + 1);
                                String strkey = String.Format("STR_VALUE{0}", i + 1);
                                // Slots past the given lists are cleared to DBNull, e.g. rewriting
                                // with [3] clears INT_VALUE2 to INT_VALUE5.
                                rowFound[attkey] = (i < intValues.Count) ?
                                    intValues[i] : (object)DBNull.Value;
                                rowFound[strkey] = (i < strValues.Count) ?
                                    strValues[i] : (object)DBNull.Value;
                            }
                            rowFound["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                            rowFound.EndEdit();
                        }
                    }
                }

                // Written whether or not anything changed.
                T_SONGATT.Update();
            }
        }
        /// <summary>
        /// Reads the T_PICT row with this ID through the table's DefaultView into a new
        /// PictureContents, or null when absent. Width, height and size columns are not read back.
        /// </summary>
        protected IPictureContents findPicture(String pictureID)
        {
            // 検索用ビュー
            var tbl = this.T_PICT.Table;
            var view = tbl.DefaultView;
            using (TableUtilitiy.SaveViewParam(view))
            {
                // Filter on the shared DefaultView inside SaveViewParam.
                view.RowFilter = String.Format("{0}='{1}'", "PICT_ID", pictureID);
                if (view.Count < 1) return null;

                var c = new PictureContents();
                c.Bytes = (byte[])view[0]["PICT_DATA"];
                c.ContentType = (string)view[0]["CONTENT_TYPE"];
                c.Description = (string)view[0]["DESCRIPTION"];
                c.PictureType = (Int32)view[0]["PICT_TYPE"];
                return c;
            }
        }
        #endregion

        #region プレイリスト属性
        /// <summary>
        /// Cached T_SONGATT view sorted by SONG_ID, shared by findAttributes and setSongAttCore;
        /// Delete through it removes rows from the table.
        /// </summary>
        protected DataView getSongAttForFind()
        {
            var view = this._view_T_SONGATT;
            if (view == null)
            {
                view = new DataView();
                view.Table = (DataTable)T_SONGATT.Table;
                view.Sort = "SONG_ID";
                this._view_T_SONGATT = view;
            }
            return view;
        }
        /// <summary>
        /// Distinct non-empty values of a column, deduplicated by lowercase key and keeping the
        /// first spelling in view order, e.g. "Rock" then "rock" keeps "Rock" under key "rock".
        /// </summary>
        private Dictionary<String, String> getAllSpecifiedNames(DataView view, String columnName)
        {
            Dictionary<String, String> results = new Dictionary<string, string>();
            foreach (DataRowView row in view)
            {
                String name = row[columnName].ToString();
                if (name == null || name == String.Empty) continue;
                // A second spelling of a name already seen is skipped.
                if (results.ContainsKey(name.ToLower())) continue;
                results.Add(name.ToLower(), name);
            }
            return results;
        }
        #endregion

        #region プレイリスト曲
        /// <summary>
        /// Rewrites a playlist's entries in place: existing rows, taken in LISTSONG_ID order, are
        /// reused with new PLAYLIST_NO and SONG_ID, extra songs get new rows with LISTSONG_ID above
        /// the largest reused one, and leftover rows are deleted. A false callback, or any
        /// exception, calls RejectChanges on the whole T_PLAYLIST_SONG table, which drops every
        /// pending change in it; exceptions are logged and not rethrown.
        /// </summary>
        protected void replacePlaylistSongCore(uint targetID,
            String playlistID, IList<String> songIDs, ProgressDelegate callback)
        {
            using (this.Lock())
            {
                // No-op by default; replaced by SetAllExpression only when expressions were
                // cleared, so finally restores only what was removed.
                SubDelegate getBack = delegate() { };

                try
                {
                    // For ten or more songs the table's expressions are cleared during the edit.
                    if (10 <= songIDs.Count)
                    {
                        // テーブルに影響を及ぼすキャッシュを一時的に削除する
                        this.T_PLAYLIST_SONG.TableDirect.ClearAllExpression();
                        getBack = this.T_PLAYLIST_SONG.TableDirect.SetAllExpression;
                    }

                    DataTable tbl = this.T_PLAYLIST_SONG.Table;

                    // 対象となるレコードを探す
                    var playlists = tbl.Select(String.Format("{0}='{1}'", "PLAYLIST_ID", playlistID), "LISTSONG_ID");

                    // Example: three rows with LISTSONG_ID 4, 7, 9 and five songs: the rows are
                    // rewritten with PLAYLIST_NO 1 to 3 (max becomes 9), songs 4 and 5 get
                    // LISTSONG_ID 10 and 11 and PLAYLIST_NO 4 and 5. With five rows and two songs,
                    // the last three rows are deleted.
                    int iMaxListSongID = 0;
                    bool bCanceled = false;
                    // Runs to the larger of the two counts; the callback receives that count as
                    // its total.
                    for (int i = Math.Max(playlists.Length, songIDs.Count), j = 0; !bCanceled && j < i; j++)
                    {
                        // Both a row and a song exist at this position: the row is reused.
                        if (j < playlists.Length && j < songIDs.Count)
                        {
                            var playlist = playlists[j];
                            iMaxListSongID = Math.Max(iMaxListSongID, (int)playlist["LISTSONG_ID"]);
                            playlist.BeginEdit();
                            playlist["PLAYLIST_NO"] = j + 1;
                            playlist["SONG_ID"] = songIDs[j];
                            playlist.EndEdit();
                        }
                        else if (playlists.Length <= j)
                        {
                            // More songs than rows: a new row per extra song.
                            DataRow row = tbl.NewRow();
                            row["PLAYLIST_ID"] = playlistID;
                            row["LISTSONG_ID"] = ++iMaxListSongID;
                            row["PLAYLIST_NO"] = j + 1;
                            row["SONG_ID"] = songIDs[j];
                            row["TARGET_ID"] = (int)targetID;
                            tbl.Rows.Add(row);
                        }
                        else
                        {
                            // More rows than songs: the extra row is deleted.
                            playlists[j].Delete();
                        }
                        if (callback != null)
                        {
                            // Progress is reported after each position; false cancels before the
                            // next.
                            bCanceled = !callback(j + 1, i);
                        }
                    }
                    // Canceled: every pending change in the table is rolled back and nothing is
                    // written.
                    if (bCanceled)
                    {
                        T_PLAYLIST_SONG.Table.RejectChanges();
                    }
                    else
                    {
                        using (var trans = BeginTrans())
                        {
                            this.T_PLAYLIST_SONG.Update();
                            trans.Commit();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Rolled back and logged; the caller gets no exception.
                    T_PLAYLIST_SONG.Table.RejectChanges();
                    ExceptionLog.Write(e, "replacePlaylistSongCore");
                }
                finally
                {
                    // Runs last, after the write or rollback.
                    getBack();
                }
            }
        }

        /// <summary>
        /// Deletes the entries of one playlist whose LISTSONG_ID is in listSongIDs. Expressions are
        /// cleared for the loop and set again in finally, and the DefaultView's filter and sort are
        /// bracketed by SaveViewParam.
        /// </summary>
        protected void deletePlaylistSongCore(uint targetID,
            String playlistID, IList<int> listSongIDs, ProgressDelegate callback)
        {
            using (Lock())
            using (TableUtilitiy.SaveViewParam(this.T_PLAYLIST_SONG.Table.DefaultView))
            {
                try
                {
                    // テーブルに影響を及ぼすキャッシュを一時的に削除する
                    this.T_PLAYLIST_SONG.Table.ClearAllExpression();
                    DataTable tblPlaylistSong = this.T_PLAYLIST_SONG.Table;
                    {
                        // The filtered DefaultView holds only this playlist's entries, sorted by
                        // LISTSONG_ID.
                        var viewFind = tblPlaylistSong.DefaultView;
                        viewFind.RowFilter = String.Format("{0} = '{1}'"
                            , "PLAYLIST_ID", playlistID);
                        viewFind.Sort = "LISTSONG_ID";
                        int count = viewFind.Count;
                        // Walks from the end so deletions do not shift indices that are still to
                        // be visited.
                        for (int i = viewFind.Count - 1; 0 <= i; i--)
                        {
                            if (callback != null)
                            {
                                // Reports count - i, e.g. 1 of 10 on the first step; false stops,
                                // and deletions made so far are still written.
                                if (!callback(count - i, count)) break;
                            }
                            DataRow playlist = viewFind[i].Row;
                            int iListSongID = (int)playlist["LISTSONG_ID"];
                            // Only entries whose LISTSONG_ID is listed are deleted; the others
                            // keep their PLAYLIST_NO.
                            if (listSongIDs.Contains(iListSongID))
                            {
                                viewFind.Delete(i);
                            }
                        }
                    }
                    // Written inside the try, so expressions come back in finally even when Update
                    // throws.
                    T_PLAYLIST_SONG.Update();
                }
                finally
                {
                    this.T_PLAYLIST_SONG.Table.SetAllExpression();
                }
            }
        }
        /// <summary>
        /// Name of the live playlist with this ID on the target, or an empty string.
        /// </summary>
        private String getPlaylistName(UInt32 targetID, String playlistID)
        {
            DataTable tbl = this.T_PLAYLIST.Table;
            var vw = tbl.DefaultView;
            using (TableUtilitiy.SaveViewParam(vw))
            {
                vw.RowFilter = String.Format("TARGET_ID={0} and PLAYLIST_ID='{1}' and SYNC_ACTION <> {2}"
                    , (int)targetID
                    , playlistID
                    , (int)SyncActions.Delete);
                if (0 < vw.Count)
                {
                    return (String)vw[0]["PLAYLIST_NAME"];
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// SONG_IDs of one playlist in PLAYLIST_NO order, read through the DefaultView; the filter
        /// has no TARGET_ID term, so the ID alone selects the entries.
        /// </summary>
        protected IList<String> readPlaylistSongCore(uint targetID, String playlistID)
        {
            List<string> oResults;
            using (Lock())
            {
                oResults = new List<string>();
                DataTable tblPlaylistSong = this.T_PLAYLIST_SONG.Table;
                var vwFind = tblPlaylistSong.DefaultView;
                using (TableUtilitiy.SaveViewParam(vwFind))
                {
                    // PLAYLIST_NO decides order, so gaps left by deletions do not change it.
                    vwFind.Sort = "PLAYLIST_NO";
                    vwFind.RowFilter = String.Format("PLAYLIST_ID = '{0}'", playlistID);
                    for (int i = 0; i < vwFind.Count; i++)
                    {
                        oResults.Add((string)vwFind[i]["SONG_ID"]);
                    }
                    return oResults;
                }
            }
        }
        #endregion

        #region プレイリスト属性
        /// <summary>
        /// Same add, change or delete rules as setSongAttCore, applied to (playlistID, attID,
        /// subID) in T_PLAYLISTATT; new rows store targetID, and existing rows keep their
        /// TARGET_ID.
        /// </summary>
        protected void setPlaylistAttCore(uint targetID, String playlistID,
            int attID, int subID, IList<int> intValues, IList<string> strValues)
        {
            if (intValues == null) intValues = new int[] { };
            if (strValues == null) strValues = new string[] { };

            using (this.Lock())
            {
                DataView vwToCheck = getPlaylistAttForFind();
                // Uses the cached view sorted by PLAYLIST_ID, then walks to the ATT_ID and
                // ATT_SUB_ID pair as the song version does.
                int index = vwToCheck.Find(playlistID);
                bool bExist = false;
                DataRow foundRow = null;
                for (; 0 <= index && index < vwToCheck.Count; index++)
                {
                    foundRow = vwToCheck[index].Row;
                    if ((string)foundRow["PLAYLIST_ID"] != playlistID)
                    {
                        break;
                    }
                    else if ((int)foundRow["ATT_ID"] == attID && (int)foundRow["ATT_SUB_ID"] == subID)
                    {
                        bExist = true;
                        break;
                    }
                }

                if (!bExist)
                {
                    if (0 < intValues.Count || 0 < strValues.Count)
                    {
                        // New rows get targetID, unlike song attributes, which always get 0.
                        DataRow row = vwToCheck.Table.NewRow();
                        row["PLAYLIST_ID"] = playlistID;
                        row["ATT_ID"] = attID;
                        row["ATT_SUB_ID"] = subID;
                        row["TARGET_ID"] = (int)targetID;
                        if (intValues != null)
                        {
                            for (int i = 0; i < intValues.Count; i++)
                            {
                                String attkey = String.Format("INT_VALUE{0}", i + 1);
                                row[attkey] = intValues[i];
                            }
                        }
                        if (strValues != null)
                        {
                            for (int i = 0; i < strValues.Count; i++)
                            {
                                String attkey = String.Format("STR_VALUE{0}", i + 1);
                                row[attkey] = strValues[i];
                            }
                        }
                        row["CREATED"] = row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                        vwToCheck.Table.Rows.Add(row);
                    }
                }
                else
                {
                    // Both lists empty deletes the found row.
                    if (intValues.Count == 0 && strValues.Count == 0)
                    {
                        vwToCheck.Delete(index);
                    }
                    else
                    {
                        // Becomes true on the first slot that differs, by the same rules as
                        // setSongAttCore.
                        bool flag = false;
                        DataRow rowFound = foundRow;
                        for (int i = 0; i < 5; i++)
                        {
                            String attkey = String.Format("INT_VALUE{0}", i + 1);
                            String strkey = String.Format("STR_VALUE{0}", i + 1);

                            if (i < intValues.Count)
                            {
                                if (rowFound.IsNull(attkey))
                                {
                                    flag = true;
                                    break;
                                }
                                else if ((int)rowFound[attkey] != intValues[i])
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            else if (!rowFound.IsNull(attkey))
                            {
                                flag = true;
                            }
                            if (i < strValues.Count)
                            {
                                if (rowFound.IsNull(strkey))
                                {
                                    flag = true;
                                    break;
                                }
                                else if ((string)rowFound[strkey] != strValues[i])
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            else if (!rowFound.IsNull(strkey))
                            {
                                flag = true;
                            }
                        }
                        if (flag)
                        {
                            rowFound.BeginEdit();
                            for (int i = 0; i < 5; i++)
                            {
                                if (intValues == null) intValues = new int[] { };
								if (strValues == null) strValues = new string[] { };
                                
                                String attkey = String.Format("INT_VALUE{0}", i + 1);
                                String strkey = String.Format("STR_VALUE{0}", i + 1);
                                rowFound[attkey] = (i < intValues.Count) ?
                                    intValues[i] : (object)DBNull.Value;
                                rowFound[strkey] = (i < strValues.Count) ?
                                    strValues[i] : (object)DBNull.Value;
                            }
                            rowFound["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                            rowFound.EndEdit();
                        }
                    }
                }

                //コミット
                T_PLAYLISTATT.Update();
            }
        }
        /// <summary>
        /// Cached T_PLAYLISTATT view sorted by PLAYLIST_ID, shared by setPlaylistAttCore and
        /// CopyPlaylist.
        /// </summary>
        protected DataView getPlaylistAttForFind()
        {
            var view = this._view_T_PLAYLISTATT;
            if (view == null)
            {
                view = new DataView();
                view.Table = (DataTable)T_PLAYLISTATT.Table;
                view.Sort = "PLAYLIST_ID";
                this._view_T_PLAYLISTATT = view;
            }
            return view;
        }
        #endregion

        #region infoテーブル
        /// <summary>
        /// Sorted on the full key ATT_ID, ATT_SUB_ID, KEY, so Find with all three values lands on
        /// the row directly, with no walk as in the attribute views.
        /// </summary>
        protected DataView getInfoTableViewForFind()
        {
            var view = this._view_T_INFO;
            if (view == null)
            {
                view = new DataView();
                view.Table = (DataTable)T_INFO.Table;
                view.Sort = "ATT_ID, ATT_SUB_ID, KEY";
                this._view_T_INFO = view;
            }
            return view;
        }

        /// <summary>
        /// Returns the live T_INFO table.
        /// </summary>
        public DataTable GetInfoTable()
        {
            return T_INFO.Table;
        }

        /// <summary>
        /// Takes the lock and delegates to setInfoTableValueCore.
        /// </summary>
        public void SetInfoTableValue(int attID, int subID, String key,
            IList<int> intValues, IList<string> strValues)
        {
            using (this.Lock())
            {
                this.setInfoTableValueCore(attID, subID, key, intValues, strValues);
            }
        }

        /// <summary>
        /// Adds, changes or deletes one T_INFO row keyed by (attID, subID, key), with the same
        /// value rules as setSongAttCore; T_INFO.Update runs on every call.
        /// </summary>
        protected void setInfoTableValueCore(int attID, int subID, String key,
            IList<int> intValues, IList<string> strValues)
        {
            if (intValues == null) intValues = new int[] { };
            if (strValues == null) strValues = new string[] { };

            using (this.Lock())
            {
                DataView vwToCheck = this.getInfoTableViewForFind();
                // The key array must follow the view's Sort order: ATT_ID, ATT_SUB_ID, KEY.
                int index = vwToCheck.Find(new object[] { attID, subID, key });
                bool bExist = false;
                if (0 <= index)
                {
                    bExist = true;
                }

                if (!bExist)
                {
                    if (0 < intValues.Count || 0 < strValues.Count)
                    {
                        DataRow row = vwToCheck.Table.NewRow();
                        row["ATT_ID"] = attID;
                        row["ATT_SUB_ID"] = subID;
                        row["KEY"] = key;
                        if (intValues != null)
                        {
                            for (int i = 0; i < intValues.Count; i++)
                            {
                                String attkey = String.Format("INT_VALUE{0}", i + 1);
                                row[attkey] = intValues[i];
                            }
                        }
                        if (strValues != null)
                        {
                            for (int i = 0; i < strValues.Count; i++)
                            {
                                String attkey = String.Format("STR_VALUE{0}", i + 1);
                                row[attkey] = strValues[i];
                            }
                        }
                        row["CREATED"] = row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                        vwToCheck.Table.Rows.Add(row);
                    }
                }
                else
                {
                    // Both lists empty deletes the found row.
                    if (intValues.Count == 0 && strValues.Count == 0)
                    {
                        vwToCheck.Delete(index);
                    }
                    else
                    {
                        // Becomes true on the first slot that differs; only then is the row
                        // rewritten.
                        bool flag = false;
                        DataRow rowFound = vwToCheck[index].Row;
                        for (int i = 0; i < 5; i++)
                        {
                            String attkey = String.Format("INT_VALUE{0}", i + 1);
                            String strkey = String.Format("STR_VALUE{0}", i + 1);

                            if (i < intValues.Count)
                            {
                                if (rowFound.IsNull(attkey))
                                {
                                    flag = true;
                                    break;
                                }
                                else if ((int)rowFound[attkey] != intValues[i])
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            else if (!rowFound.IsNull(attkey))
                            {
                                flag = true;
                            }
                            if (i < strValues.Count)
                            {
                                if (rowFound.IsNull(strkey))
                                {
                                    flag = true;
                                    break;
                                }
                                else if ((string)rowFound[strkey] != strValues[i])
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            else if (!rowFound.IsNull(strkey))
                            {
                                flag = true;
                            }
                        }
                        if (flag)
                        {
                            rowFound.BeginEdit();
                            for (int i = 0; i < 5; i++)
                            {
                                if (intValues == null) intValues = new int[] { };
                                if (strValues == null) strValues = new string[] { };

                                String attkey = String.Format("INT_VALUE{0}", i + 1);
                                String strkey = String.Format("STR_VALUE{0}", i + 1);
                                rowFound[attkey] = (i < intValues.Count) ?
                                    intValues[i] : (object)DBNull.Value;
                                rowFound[strkey] = (i < strValues.Count) ?
                                    strValues[i] : (object)DBNull.Value;
                            }
                            rowFound["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                            rowFound.EndEdit();
                        }
                    }
                }

                //コミット
                T_INFO.Update();
            }
        }
        #endregion

        /// <summary>
        /// Public entry; the locking and the work are in the core method.
        /// </summary>
        public void DeleteAllAmgLassoInfo(ReportProgressDelegate reportProgress)
        {
            deleteAllAmgLassoInfoCore(reportProgress);
        }

        /// <summary>
        /// Blanks each song attribute 1004/1 that has a non-zero value in INT_VALUE1 to INT_VALUE3,
        /// setting its five int slots to 0 and string slots to empty instead of deleting it, then
        /// deletes every T_INFO row with ATT_ID 1004. reportProgress gets (0, total) first, then
        /// one step per row across both phases, e.g. 3 attribute rows and 2 info rows report 0/5,
        /// 1/5 and so on up to 5/5.
        /// </summary>
        private void deleteAllAmgLassoInfoCore(ReportProgressDelegate reportProgress)
        {
            using (this.Lock())
            {
                // SONGATT (1004-1)、INFO (1004)を削除する
                String songAttCond = string.Format("{0}={1} and {2}={3} and ({4}<>{5} or {6}<>{7} or {8}<>{9})", "ATT_ID", 1004, "ATT_SUB_ID", 1, "INT_VALUE1", 0, "INT_VALUE2", 0, "INT_VALUE3", 0);

                // Selects ATT_ID 1004, ATT_SUB_ID 1 rows with a non-zero value among INT_VALUE1 to
                // INT_VALUE3, so rows already zeroed are not selected again.
                DataRow[] songAttRows = this.T_SONGATT.Table.Select(songAttCond);

                String infoCond = string.Format("{0}={1}", "ATT_ID", 1004);

                // Every info row with ATT_ID 1004, whatever its sub ID or key.
                DataRow[] infoRows = this.T_INFO.Table.Select(infoCond);

                // 総数を求める
                long totalPhaseCount = songAttRows.Length + infoRows.Length;
                if (totalPhaseCount == 0)
                {
                    // 総数０のときは、進捗をレポートするべきではない
                    return;
                }

                // Shared counter advanced by both phase callbacks, so progress runs continuously
                // across the two phases.
                long completedPhaseCount = 0;
                
                // valueを初期化
                if (reportProgress != null) {
                    // Reports the starting point with the combined total.
                    reportProgress(0, (int)totalPhaseCount);
                }

                // Song Att 削除
                clearLassoSontAttCore(songAttRows,
                    delegate(int now, int max){
                        // The inner counts are ignored; each step advances the shared counter.
                        if (reportProgress != null) {
                            reportProgress(++completedPhaseCount, totalPhaseCount);
                        }
                    });

                // Info table 削除
                deleteLassoInfoTableCore(infoRows,
                    delegate(int now, int max) {
                        if (reportProgress != null) {
                            reportProgress(++completedPhaseCount, totalPhaseCount);
                        }
                    });

                songAttRows = null;
                infoRows = null;
            }

        }

        /// <summary>
        /// Sets all five value slots of each row to 0 or empty and refreshes MODIFIED, then writes
        /// T_SONGATT once; the rows stay, so a second run finds no row with a non-zero INT_VALUE1
        /// to INT_VALUE3.
        /// </summary>
        private void clearLassoSontAttCore(DataRow[] dataRows, PrivateReportProgressDelegate reportProgress)
        {
            int total = dataRows.Length;

            if (total > 0){
                DataRow row = null;
                for (int i = 0; i < total; i++) {
                    row = dataRows[i];
                    // One row edit per row for all ten slots and MODIFIED.
                    row.BeginEdit();
                    for (int j = 0; j < 5; j++) {
                        String intKey = string.Format("INT_VALUE{0}", j + 1);
                        String strKey = string.Format("STR_VALUE{0}", j + 1);
                        // Zero and empty string rather than DBNull, so findAttributes still reads
                        // five values of each kind.
                        row[intKey] = 0; //int値を潰す
                        row[strKey] = string.Empty; //Str値を潰す
                    }
                    row["MODIFIED"] = TableUtilitiy.CurrentDateTimeStr();
                    row.EndEdit();

                    if (reportProgress != null) {
                        reportProgress(i+1, total);
                    }
                }
                // One write after all rows are blanked.
                T_SONGATT.Update();
            }
        }
        /// <summary>
        /// Marks each row deleted and writes T_INFO once at the end.
        /// </summary>
        private void deleteLassoInfoTableCore(DataRow[] dataRows, PrivateReportProgressDelegate reportProgress)
        {
            int total = dataRows.Length;

            if (total > 0){
                DataRow row = null;
                for (int i = 0; i < total; i++) {
                    row = dataRows[i];
                    // Rows came from Select, so deleting them does not disturb the array being
                    // walked.
                    row.Delete();
                    if (reportProgress != null) {
                        reportProgress(i+1, total);
                    }
                }
                // One write for all deletions.
                T_INFO.Update();
            }
        }

        /// <summary>
        /// Progress callback used between the Lasso core methods.
        /// </summary>
        private delegate void PrivateReportProgressDelegate(int now, int max);




        #region Artworks
        /// <summary>
        /// Makes the picture list (TARGET_ID, pictListId) equal to list, in order: existing rows
        /// sorted by PICT_SEQ are reused with the new PICT_ID and PICT_SEQ set to the position,
        /// extra items get new rows, leftover rows are deleted. Pictures are then stored in T_PICT
        /// if new, and each replaced or removed ID not in the new list is dropped when nothing else
        /// names it. Callers pass a playlist name as pictListId.
        /// </summary>
        public void ReplacePictureList(UInt32 targetID, String pictListId, IList<IPictureContents> list)
        {
            // IDs that left the list, candidates for deleteNoUsePicture.
            Dictionary<String, VoidType> oRemoveTargetPictIDs = new Dictionary<string, VoidType>();

            // New pictures by UniqueID, each kept once, so the same picture twice in list is
            // stored once.
            var oPictDict = new Dictionary<String, IPictureContents>();
            // Existing rows for this target and list, in PICT_SEQ order.
            var oPictLists = this.T_PICT_LIST.Table.Select(String.Format("{0}={1} and {2}='{3}'", "TARGET_ID", (int)targetID, "PICT_LIST_ID", TableUtilitiy.dbEsc(pictListId,false)), "PICT_SEQ");
            Int32 index = 0;
            foreach (var pict in list)
            {
                String pictID = pict.UniqueID;
                if (!oPictDict.ContainsKey(pictID)) oPictDict.Add(pictID, pict);
                // Example: old [A, B, C] and new [B, D]: row 0 becomes B, row 1 becomes D, row 2
                // (C) is deleted; A, B and C become candidates, B is kept because it is in the new
                // list, and A and C go to deleteNoUsePicture.
                if (index < oPictLists.Length)
                {
                    DataRow pictList = oPictLists[index];
                    String oldID = (String)pictList["PICT_ID"];
                    if (!oRemoveTargetPictIDs.ContainsKey(oldID))
                    {
                        oRemoveTargetPictIDs.Add(oldID, VoidType.Value);
                    }
                    pictList.BeginEdit();

                    // PICT_SEQ is renumbered from 0 by position.
                    pictList["PICT_ID"] = pictID;
                    pictList["PICT_SEQ"] = index;
                    pictList.EndEdit();
                }
                else
                {
                    // New rows take the next position and the target ID.
                    var newPicture = this.T_PICT_LIST.Table.NewRow();
                    newPicture["PICT_LIST_ID"] = pictListId;
                    newPicture["PICT_ID"] = pictID;
                    newPicture["PICT_SEQ"] = index;
                    newPicture["TARGET_ID"] = (int)targetID;

                    this.T_PICT_LIST.Table.Rows.Add(newPicture);
                }

                index++;
            }

            // 余ったレコードを削除
            for (; index < oPictLists.Length; index++)
            {
                // Leftover rows past the new list's length are deleted and their IDs recorded.
                DataRow row = oPictLists[index];
                String pictID = (String)row["PICT_ID"];
                if (!oRemoveTargetPictIDs.ContainsKey(pictID))
                {
                    oRemoveTargetPictIDs.Add(pictID, VoidType.Value);
                }
                row.Delete();
            }
            // The list is written before the unused check, so the check sees only the new
            // references.
            T_PICT_LIST.Update();

            //テーブルに登録
            foreach (String key in oPictDict.Keys)
            {
                // addPicture skips IDs T_PICT already holds.
                this.addPicture(oPictDict[key]);
            }

            //不要なアートワークを削除
            foreach (String titleFilterKey in oRemoveTargetPictIDs.Keys)
            {
                // IDs still in the new list are skipped; others are deleted only when no song or
                // list names them.
                if (!oPictDict.ContainsKey(titleFilterKey))
                {
                    this.deleteNoUsePicture(titleFilterKey);
                }
            }
        }

        /// <summary>
        /// Picture contents of one artwork list in PICT_SEQ order; entries whose ID is no longer in
        /// T_PICT are left out.
        /// </summary>
        public IList<IPictureContents> ReadPictureList(uint targetID, String pictListId)
        {
            var oPictList = new List<IPictureContents>();

            // Same selection and order as ReplacePictureList uses.
            var oPictLists = this.T_PICT_LIST.Table.Select(String.Format("{0}={1} and {2}='{3}'", "TARGET_ID", (int)targetID, "PICT_LIST_ID", TableUtilitiy.dbEsc(pictListId,false)), "PICT_SEQ");
            foreach (var row in oPictLists)
            {
                IPictureContents oFind = this.findPicture((String)row["PICT_ID"]);
                if (oFind != null)
                {
                    oPictList.Add(oFind);
                }
            }

            return oPictList;
        }

        /// <summary>
        /// Distinct pictures of songs whose ALBUM_NAME equals albumName, in ALBUM_TRACK order of
        /// first appearance; songs with an empty PICT_ID are left out by the filter.
        /// </summary>
        public IList<IPictureContents> ReadAlbumPicts(String albumName)
        {
            var oPictList = new List<IPictureContents>();
            var oPictFilter = new Dictionary<String, VoidType>(); ;

            // Exact name match after escaping; rows are sorted by ALBUM_TRACK.
            var oRowsMT = this._T_SONG_MASTER.Table.Select(String.Format("{0}='{1}' and {2}<>''", "ALBUM_NAME", TableUtilitiy.dbEsc(albumName,false), "PICT_ID"), "ALBUM_TRACK");
            foreach (var row in oRowsMT)
            {
                String sPictID = (String)row["PICT_ID"];
                // Each picture ID is looked up only once.
                if (!oPictFilter.ContainsKey(sPictID))
                {
                    oPictFilter.Add(sPictID, VoidType.Value);
                    IPictureContents oFind = this.findPicture(sPictID);
                    if (oFind != null)
                    {
                        oPictList.Add(oFind);
                    }
                }
            }

            return oPictList;
        }

        /// <summary>
        /// Distinct pictures of the songs in the playlist's snapshot, in snapshot order; the
        /// TableView is disposed with its table at the end.
        /// </summary>
        public IList<IPictureContents> ReadPlaylistPicts(UInt32 targetID, String playlistName)
        {
            var oPictList = new List<IPictureContents>();
            var oPictFilter = new Dictionary<String, VoidType>(); ;

            // The using block disposes the snapshot table along with the view.
            using (var view = this.CreateCustomFilteredView(targetID, playlistName, null, null))
            {
                foreach (DataRowView row in view)
                {
                    // Deduplicated by ID; an ID with no T_PICT row adds nothing.
                    String sPictID = (String)row["PICT_ID"];
                    if (!oPictFilter.ContainsKey(sPictID))
                    {
                        oPictFilter.Add(sPictID, VoidType.Value);
                        IPictureContents oFind = this.findPicture(sPictID);
                        if (oFind != null)
                        {
                            oPictList.Add(oFind);
                        }
                    }
                }
            }

            return oPictList;
        }
        #endregion




        #region ISongSnapshotSelector メンバ

        /// <summary>
        /// New empty SongSnapshot; SelectSnapshot fills it.
        /// </summary>
        public ISongSnapshot CreateSnapshot()
        {
            return new SongSnapshot();
        }

        /// <summary>
        /// Takes the lock around selectSnapshot_Core.
        /// </summary>
        public void SelectSnapshot(ISongSnapshot result, ISongSelectParams baseParam)
        {
            using (this.Lock())
            {
                selectSnapshot_Core(result, baseParam);
            }
        }

        /// <summary>
        /// Refills the snapshot table for one selection. Target 0 with a name from the fixed table
        /// copies matching library rows sorted by artist, album and track; other names leave it
        /// empty. For a device, an empty name gives all its songs, a tab gives its video entries,
        /// and any other name gives that playlist, built from its rules for smart playlists or from
        /// its entries. finally stores the params, ends initialization and refreshes with an empty
        /// filter.
        /// </summary>
        void selectSnapshot_Core(ISongSnapshot result, ISongSelectParams baseParam)
        {
            // Filters for target 0 keyed by playlist name: the empty string selects all songs and
            // a tab all videos, and the other keys are resource strings for sound keywords and
            // video categories.
            var fixedPlaylistFilters = new Dictionary<string, string>{
                {"",TableUtilitiy.GenSongFilter()},
                {Resources.String_Keyword_Soft,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.SOLBETOR_Soft)},
                {Resources.String_SN_Silent,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Silent)},
                {Resources.String_SN_Simple,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Simple)},
                {Resources.String_SN_Velvety,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Velvety)},
                {Resources.String_SN_Calm,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Calm)},
                {Resources.String_Keyword_Standard,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.SOLBETOR_Standard)},
                {Resources.String_SN_Amber,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Amber)},
                {Resources.String_SN_Orthodox,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Orthodox)},
                {Resources.String_SN_Upbeat,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Upbeat)},
                {Resources.String_Keyword_Urban,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.SOLBETOR_Urban)},
                {Resources.String_SN_Drift,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Drift)},
                {Resources.String_SN_Urban,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Urban)},
                {Resources.String_SN_Sync,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Sync)},
                {Resources.String_Keyword_Powerful,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.SOLBETOR_Powerful)},
                {Resources.String_SN_Sledge,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Sledge)},
                {Resources.String_SN_Powerful,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Powerful)},
                {Resources.String_SN_Crazy,TableUtilitiy.GenerateSoundNavigator(SmartPlaylistSelectableValue.Crazy)},
                {"\t",TableUtilitiy.GenVideoFilter()},
                {Resources.String_VideoCategory_Music,TableUtilitiy.GenVideoCategoryFilter(Resources.String_VideoCategory_Music)},
                {Resources.String_VideoCategory_Movie,TableUtilitiy.GenVideoCategoryFilter(Resources.String_VideoCategory_Movie)},
                {Resources.String_VideoCategory_Drama,TableUtilitiy.GenVideoCategoryFilter(Resources.String_VideoCategory_Drama)},
            };

            // The snapshot and its table are cast to the concrete types this method fills.
            var setup = (SongSnapshot)result;
            var result_itms = (Database.DataTables.SongSnapshotTable)result.SnapshotTable;
            try
            {
                // BeginInit defers view changes until EndInit in finally; filter and sort are
                // cleared and the table emptied before refilling.
                result.FilteredView.BeginInit();
                result.FilteredView.Sort = string.Empty;
                result.FilteredView.RowFilter = string.Empty;
                // Cleared first, so every path starts from an empty table.
                result_itms.Clear();

                // 指定したデバイス以下のリスト
                if (baseParam.TargetDevice == 0)
                {
                    // A name missing from the dictionary leaves the table empty.
                    if (fixedPlaylistFilters.ContainsKey(baseParam.PlaylistName))
                    {
                        var filter = fixedPlaylistFilters[baseParam.PlaylistName];
                        var rows_filtered = _T_SONG_MASTER.Table.Select(filter, "ARTIST_NAME, ALBUM_NAME, ALBUM_TRACK");
                        result_itms.CopyFrom(rows_filtered);
                    }
                }
                else
                {
                    // 全曲リスト
                    if (baseParam.PlaylistName == "")
                    {
                        // A temporary table built for the device, copied into the result and then
                        // disposed.
                        using (var setupTable = new Database.DataTables.SongSnapshotTable())
                        {
                            // Mode 0, so every row built here has _0 equal to 0.
                            this.setupTargetAllSongsTableCore((int)baseParam.TargetDevice, 0, setupTable);
                            var rows_filtered = setupTable.Select(string.Empty, "ARTIST_NAME, ALBUM_NAME, ALBUM_TRACK");
                            result_itms.CopyFrom(rows_filtered);
                        }
                    }
                    else if (baseParam.PlaylistName == "\t")
                    {
                        // VIDEOリスト
                        var prop = TableUtilitiy.JoinConditions("and", new[]{
                            string.Format("{0}={1}", "TARGET_ID", (int)baseParam.TargetDevice),
                            TableUtilitiy.GenVideoFilter(),
                        });

                        // Device video list: the device's entries passing the video filter, sorted
                        // by artist, album and track, deduplicated by SONG_ID; each song's master
                        // row is copied, so a song in several playlists appears once and an entry
                        // whose master row is gone is skipped.
                        var indexer = new Dictionary<string, string>();
                        var found = new List<DataRow>();
                        // Sorting uses ARTIST_NAME, ALBUM_NAME and ALBUM_TRACK read from
                        // T_PLAYLIST_SONG rows.
                        var sortTarget = this.T_PLAYLIST_SONG.Table.Select(prop, "ARTIST_NAME, ALBUM_NAME, ALBUM_TRACK");
                        foreach (var row in sortTarget)
                        {
                            String song_id = (string)row["SONG_ID"];
                            // The first entry per song wins.
                            if (!indexer.ContainsKey(song_id))
                            {
                                DataRow[] rows = _T_SONG_MASTER.Table.Select(string.Format("{0}='{1}'", "SONG_ID", song_id));
                                if (0 < rows.Length)
                                {
                                    indexer.Add(song_id, song_id);
                                    found.Add(rows[0]);
                                }
                            }
                        }
                        // Every video row gets type 2 and the device ID.
                        result_itms.CopyFrom(found, delegate(DataRow rowTo, DataRow rowFrom)
                        {
                            // Video 用プレイリストのフラグを設定
                            rowTo["_1"] = 2;
                            rowTo["TARGET_ID"] = (int)baseParam.TargetDevice;
                        });

                    }
                    else
                    {
                        // getPlaylistTableRow does not skip rows marked Delete. Type 2 for plain
                        // playlists, 8 for _DYN_MOD 1 and 4 for any other non-null _DYN_MOD, the
                        // same bits setupTargetAllSongsTableCore uses.
                        var baseRow = getPlaylistTableRow(baseParam.TargetDevice, baseParam.PlaylistName);
                        int playlistType = 2;
                        String dat = string.Empty;

                        // The playlist's ID selects its entries in the plain branch.
                        var playlist = (String)baseRow["PLAYLIST_ID"];
                        // Non-null _DYN_MOD marks a rule-based playlist whose rules are read from
                        // _DYN_DAT.
                        if (!(baseRow["_DYN_MOD"] is DBNull))
                        {
                            if ((int)baseRow["_DYN_MOD"] == 1)
                                playlistType = 8;
                            else
                                playlistType = 4;

                            dat = (String)baseRow["_DYN_DAT"];
                        }

                        //追加フィールド設定用デリゲート
                        SubDelegate<DataRow, DataRow> copyRow = (referringTo, referringFrom) =>
                                     {
                                         referringTo["_1"] = playlistType;
                                         referringTo["TARGET_ID"] = (int)baseParam.TargetDevice;
                                     };
                        // Only type 8 is built from its rules; type 4 playlists use their stored
                        // entries like plain ones.
                        if (playlistType == 8)
                        {
                            //スマパ
                            var prop = SmartPlaylistFunction.FromString(dat);
                            // Smart playlists select from the whole library table, sorted by their
                            // own rules.
                            var selected = _T_SONG_MASTER.Table.Select(
                                SmartPlaylistFunction.GenFilterString(prop),
                                 SmartPlaylistFunction.GenSortString(prop));

                            // getLimitIterator trims the sorted rows to the playlist's limit
                            // before copying.
                            result_itms.CopyFrom(getLimitIterator(selected, prop), copyRow);
                        }
                        else
                        {
                            // 通常
                            var newRows = T_PLAYLIST_SONG.Table.Select(string.Format(
                                "{0}='{1}'", "PLAYLIST_ID", playlist), "PLAYLIST_NO, SONG_NAME");
                            // Entries in PLAYLIST_NO order, ties broken by SONG_NAME.
                            result_itms.CopyFrom(newRows, copyRow);
                        }
                    }
                }

            }
            finally
            {
                ((SongSnapshot)result).SelectParams = baseParam;
                result.FilteredView.EndInit();
                // Refreshes with empty filter params; the three-argument SelectSnapshot refreshes
                // again with the caller's filter.
                result.Refresh(new SongFilterParams());
            }
        }

        /// <summary>
        /// Selects under the lock, then applies the caller's filter.
        /// </summary>
        public void SelectSnapshot(ISongSnapshot result, ISongSelectParams baseParam, ISongFilterParams filter)
        {
            this.SelectSnapshot(result, baseParam);
            result.Refresh(filter);
        }

        #endregion
    }
}
