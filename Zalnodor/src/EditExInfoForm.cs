/*
 * Builds the artist and album choices for a set of songs in two passes before the dialog opens.
 * The first pass reads the song attribute table and gathers distinct IDs. The second looks each ID
 * up in the info table, parses the stored XML and pulls out a name. Each combo gets the distinct
 * names followed by one empty item, so it is never empty. ShowDialog(dbMaster, songIDs) must be
 * the entry point, because the plain ShowDialog leaves the combos unfilled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Controls;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Properties;

namespace Zalnodor
{
    /// <summary>
    /// 拡張情報編集ダイアログ
    /// For the given songs, offers the artists and albums that the AMG lookup stored for them
    /// (song attribute 1004/1 names the IDs, the info table holds the performer and album XML).
    /// On OK, SelectedArtist and SelectedAlbum hold the choice; "No information" has an empty Name.
    /// </summary>
    public partial class EditExInfoForm : IxdavoForm
    {
        /// <summary>
        /// 選択肢（アーティストまたはアルバム）
        /// </summary>
        public class ExInfoItem
        {
            private readonly string _name;

            public ExInfoItem(string name)
            {
                // Null becomes empty, so Name is never null and ToString can test its length.
                _name = name ?? string.Empty;
            }

            public string Name
            {
                get { return _name; }
            }

            public override string ToString()
            {
                return _name.Length == 0 ? Resources.String_ExtentionInfo_NoInfomation : _name;
            }
        }

        /// <summary>
        /// C_SUB_SONG selects rows in the song attribute table, while C_SUB_ALBUM and
        /// C_SUB_PERFORMER select rows in the info table.
        /// </summary>
        private const int C_ATT_ID = (int)AttributeId.ExpandInfo;
        private const int C_SUB_SONG = (int)ExpandInfoKind.LassoPerformerMusicType;
        private const int C_SUB_ALBUM = 1;
        private const int C_SUB_PERFORMER = 2;

        public EditExInfoForm()
        {
            InitializeComponent();
            this.Text = this.ProductName;
        }

        /// <summary>
        /// 選択されたアーティスト
        /// </summary>
        public ExInfoItem SelectedArtist
        {
            // When nothing is selected, this returns a fresh empty item instead of null, which
            // callers read as no information.
            get { return (this.comboBoxArtist.SelectedItem as ExInfoItem) ?? new ExInfoItem(string.Empty); }
        }

        /// <summary>
        /// 選択されたアルバム
        /// </summary>
        public ExInfoItem SelectedAlbum
        {
            get { return (this.comboBoxAlbum.SelectedItem as ExInfoItem) ?? new ExInfoItem(string.Empty); }
        }

        /// <summary>
        /// 指定した曲の拡張情報から選択肢を作り、ダイアログを表示する
        /// </summary>
        public DialogResult ShowDialog(IMasterDatabase2 dbMaster, IList<string> songIDs)
        {
            List<string> artistIDs = new List<string>();
            List<string> albumIDs = new List<string>();
            // Duplicate song IDs collapse here, and each membership test takes constant time.
            HashSet<string> songs = new HashSet<string>(songIDs);
            foreach (DataRow row in dbMaster.GetSongAttTable().Rows)
            {
                // Deleted rows are skipped first, because reading the fields of a Deleted DataRow
                // throws.
                if (row.RowState == DataRowState.Deleted
                    || !songs.Contains(Convert.ToString(row["SONG_ID"]))
                    || Convert.ToInt32(row["ATT_ID"]) != C_ATT_ID
                    || Convert.ToInt32(row["ATT_SUB_ID"]) != C_SUB_SONG)
                {
                    continue;
                }
                AddID(artistIDs, row["STR_VALUE2"]);
                AddID(albumIDs, row["STR_VALUE4"]);
            }

            DataTable infoTable = dbMaster.GetInfoTable();
            FillCombo(this.comboBoxArtist, infoTable, C_SUB_PERFORMER, artistIDs, "/dmrResponse/performer/performerName");
            // This path takes the title under the first child of the root element, whatever the
            // root is named.
            FillCombo(this.comboBoxAlbum, infoTable, C_SUB_ALBUM, albumIDs, "/*/*[1]/title");
            return ShowDialog();
        }

        private static void AddID(List<string> ids, object value)
        {
            // DBNull and non-string values become null and are dropped; the IDs keep their order
            // of first appearance.
            string id = value as string;
            if (!string.IsNullOrEmpty(id) && !ids.Contains(id))
            {
                ids.Add(id);
            }
        }

        private static void FillCombo(ComboBox combo, DataTable infoTable, int subID, List<string> ids, string namePath)
        {
            List<string> names = new List<string>();
            foreach (string id in ids)
            {
                // Apostrophes are doubled for the filter's quoted literal, so an ID of a'b becomes
                // a''b.
                string filter = string.Format("ATT_ID={0} and ATT_SUB_ID={1} and KEY='{2}'", C_ATT_ID, subID, id.Replace("'", "''"));
                foreach (DataRow row in infoTable.Select(filter))
                {
                    string xml = row["STR_VALUE1"] as string;
                    if (string.IsNullOrEmpty(xml))
                    {
                        continue;
                    }
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(xml);
                        string name = XMLUtil.GetNodeValueIndirect(doc, namePath);
                        // Names are made distinct across all IDs, so two IDs carrying the same
                        // name give one entry.
                        if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                        {
                            names.Add(name);
                        }
                    }
                    catch (XmlException)
                    {
                        // A stored document that cannot be read offers no name.
                    }
                }
            }
            combo.Items.Clear();
            foreach (string name in names)
            {
                combo.Items.Add(new ExInfoItem(name));
            }
            // The empty item always comes last; index 0 is therefore the first name found, or this
            // item when none was found.
            combo.Items.Add(new ExInfoItem(string.Empty));
            combo.SelectedIndex = 0;
        }
    }
}
