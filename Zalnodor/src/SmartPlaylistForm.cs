/*
 * Lets the user create or edit the rules, song order, size limit and auto-update flag of a smart
 * playlist, and writes the choices back into the SmartPlaylistProperty passed to the constructor.
 * Each rule is a PanelRuleGroup stacked inside panelConditions, and _panelGroupList keeps them in
 * screen order; the form grows with each rule up to ten and then shows a scroll bar that moves
 * panelConditions up or down. The order of calls matters: the constructor fills the combo boxes,
 * OnLoad adds the first rule panel, and the Load event then copies the saved property into the
 * controls. On OK the controls are read back into the same property object and, for a new
 * playlist, a default name is derived from its rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Zalnodor.Music.Database;
using Zalnodor.Controls;
using Zalnodor.Properties;

namespace Zalnodor
{
    public partial class SmartPlaylistForm : IxdavoForm
    {
        /// <summary>
        /// Upper bound on rule panels; AddNewRule returns without adding once the list holds this
        /// many, and it is also the stride of tab indexes reserved per panel.
        /// </summary>
        private const int MAX_RULE_COUNT = 20;
        /// <summary>
        /// Number of rule panels shown before the form stops growing and the scroll bar appears.
        /// </summary>
        private const int MAX_DISPLAY_ITEM_COUNT = 10;

        /// <summary>
        /// Chosen by the caller; in Add mode the name box is hidden and the name is generated,
        /// otherwise the user must supply one.
        /// </summary>
        private AutoplaylistEditMode _editMode = AutoplaylistEditMode.Propery;

        /// <summary>生成したスマートプレイリスト名を取得する</summary>
        public string PlaylistName = string.Empty;

        /// <summary>
        /// Kept so an empty name can be replaced with the previous value when OK is rejected.
        /// </summary>
        private string      _orgPlaylistName = string.Empty;        // 編集前のスマートプレイリスト名
        /// <summary>
        /// Offset in pixels applied to panelConditions.Top per scroll step; taken from the panel's
        /// designer height in OnLoad, before any rule panel is added.
        /// </summary>
        private int         _moveSize;                              // パネルグループのリストをスクロールするときの移動量
        /// <summary>
        /// Form height with the name group already dealt with and exactly one rule panel; each
        /// extra visible rule adds one panel height to it.
        /// </summary>
        private int         _minimumFormHeight;                     // フォームの最低の高さ
        /// <summary>
        /// Index in this list equals each panel's Position, and both are renumbered from 0 after
        /// every insert or delete.
        /// </summary>
        private List<PanelRuleGroup>    _panelGroupList = new List<PanelRuleGroup>();   // ルールのグループ
        /// <summary>
        /// Stays false while InitializeControls binds the combo boxes, so their
        /// SelectedIndexChanged handlers ignore the events raised by data binding.
        /// </summary>
        private bool        _initialized;                           // コントロールの初期化済みか
        /// <summary>
        /// Cache of auto-complete lists per rule target, so the outer AutoCompleteDataRequested
        /// event is raised once per target for the whole form.
        /// </summary>
        private Dictionary<SmartPlaylistTarget, List<string>>    _dictAutoCompleteDataList = new Dictionary<SmartPlaylistTarget, List<string>>();    // AutoComplete用データ
        /// <summary>
        /// The same object is edited in place by buttonOk_Click; nothing is copied.
        /// </summary>
        private SmartPlaylistProperty _editProperty;                // 編集するスマートプレイリスト

        /// <summary>
        /// Position of the topmost rule panel within the scroll window; ranges from 0 to
        /// vScrollBar.Maximum.
        /// </summary>
        private int _firstDisplayIndex;                             // 表示されている先頭パネルのIndex

        // カテゴリ名のリソース名と物理名の変換テーブル（リソース名は再生エンジンの物理名_SN_をprefixとして付ける）
        private KeyValuePair<string, string>[] _categoryNameTable = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("Silent",      Resources.String_SN_Silent),
            new KeyValuePair<string, string>("Simple",      Resources.String_SN_Simple),
            new KeyValuePair<string, string>("Velvety",     Resources.String_SN_Velvety),
            new KeyValuePair<string, string>("Calm",        Resources.String_SN_Calm),
            new KeyValuePair<string, string>("Amber",       Resources.String_SN_Amber),
            new KeyValuePair<string, string>("Orthodox",    Resources.String_SN_Orthodox),
            new KeyValuePair<string, string>("Upbeat",      Resources.String_SN_Upbeat),
            new KeyValuePair<string, string>("Drift",       Resources.String_SN_Drift),
            new KeyValuePair<string, string>("Urban",       Resources.String_SN_Urban),
            new KeyValuePair<string, string>("Sync",        Resources.String_SN_Sync),
            new KeyValuePair<string, string>("Sledge",      Resources.String_SN_Sledge),
            new KeyValuePair<string, string>("Powerful",    Resources.String_SN_Powerful),
            new KeyValuePair<string, string>("Crazy",       Resources.String_SN_Crazy),
        };

        /// <summary>
        /// Raised from newPanel_AutoCompleteDataRequested only on the first request for a target;
        /// the handler is expected to fill e.AutoCompleteDataList.
        /// </summary>
        public event SmartPlaylistAutoCompleteDataRequestEventHandler AutoCompleteDataRequested;

        /// <summary>
        /// スマートプレイリスト編集画面のコンストラクタ
        /// </summary>
        public SmartPlaylistForm(AutoplaylistEditMode mode, SmartPlaylistProperty prop)
        {
            // Stored before InitializeComponent so it is available to any event raised during
            // control creation.
            _editProperty = prop;

            // The designer wires SmartPlaylistForm_Load here, which later runs ShowData during
            // base.OnLoad.
            InitializeComponent();

            // Fills the combo boxes and sets _initialized; this must run before OnLoad so ShowData
            // can select values by key.
            InitializeControls(mode);

            // Set before any rule panel exists, because AddNewRule hands this same image list
            // instance to every panel.
            imgaeListKeyword.Items = ImageListBuilder.BuidSongAnalyzeIcons();
        }

        /// <summary>
        /// Runs the layout work first and then base.OnLoad, which raises Load and so calls
        /// ShowData; the first rule panel must exist by then because ShowData fills index 0 without
        /// adding it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Captured before AddNewRule resizes panelConditions to the count of panels.
            _moveSize = panelConditions.Height;

            // Must precede AddNewRule so _minimumFormHeight already reflects the hidden name group
            // and a single panel.
            SetPlaylistEditMode();
            
            AddNewRule(0);

            // With one panel this disables its delete button.
            UpdateAddDeleteButton();
            UpdateUseRuleGroupEnabled();
            UpdateLimitSettingEnabled();

            // Raising Load last means SmartPlaylistForm_Load sees the fully laid-out form with one
            // empty rule.
            base.OnLoad(e);
        }

        #region 初期化

        /// <summary>
        /// コントロールを初期化する
        /// </summary>
        private void InitializeControls(AutoplaylistEditMode mode)
        {
            // Stored here; SetPlaylistEditMode reads it later in OnLoad.
            _editMode = mode;

            // The KeyValuePair list is bound with Key as ValueMember, so SelectedValue yields the
            // SmartPlaylistLimitType and ShowData can select by type.
            List<KeyValuePair<SmartPlaylistLimitType, string>> limitList = new List<KeyValuePair<SmartPlaylistLimitType, string>>();
            limitList.Add(new KeyValuePair<SmartPlaylistLimitType, string>(SmartPlaylistLimitType.Songs, Resources.String_SmartPlaylistRuleLimit_Song));
            limitList.Add(new KeyValuePair<SmartPlaylistLimitType, string>(SmartPlaylistLimitType.Minutes, Resources.String_SmartPlaylistRuleLimit_Minutue));
            limitList.Add(new KeyValuePair<SmartPlaylistLimitType, string>(SmartPlaylistLimitType.Hours, Resources.String_SmartPlaylistRuleLimit_Hour));
            limitList.Add(new KeyValuePair<SmartPlaylistLimitType, string>(SmartPlaylistLimitType.MegaBytes, Resources.String_SmartPlaylistRuleLimit_MB));
            limitList.Add(new KeyValuePair<SmartPlaylistLimitType, string>(SmartPlaylistLimitType.GigaBytes, Resources.String_SmartPlaylistRuleLimit_GB));
            // DisplayMember and ValueMember are set before DataSource so the binding uses them
            // from the start.
            comboBoxLimitValue.DisplayMember = "Value";
            comboBoxLimitValue.ValueMember = "Key";
            comboBoxLimitValue.DataSource = limitList;

            // The first entry is Random, so a freshly bound combo starts in random order and
            // SongOrderCheckBoxEnabled below disables the reverse box.
            List<KeyValuePair<SmartPlaylistSortOrderType, string>> orderList = new List<KeyValuePair<SmartPlaylistSortOrderType, string>>();
            orderList.Add(new KeyValuePair<SmartPlaylistSortOrderType, string>(SmartPlaylistSortOrderType.Random, Resources.String_SmartPlaylistRuleOder_Random));
            orderList.Add(new KeyValuePair<SmartPlaylistSortOrderType, string>(SmartPlaylistSortOrderType.GENRE_NAME, Resources.String_SmartPlaylistRuleOder_Genre));
            orderList.Add(new KeyValuePair<SmartPlaylistSortOrderType, string>(SmartPlaylistSortOrderType.ARTIST_NAME, Resources.String_SmartPlaylistRuleOder_Artist));
            orderList.Add(new KeyValuePair<SmartPlaylistSortOrderType, string>(SmartPlaylistSortOrderType.ALBUM_NAME, Resources.String_SmartPlaylistRuleOder_Album));
            orderList.Add(new KeyValuePair<SmartPlaylistSortOrderType, string>(SmartPlaylistSortOrderType.YEAR, Resources.String_SmartPlaylistRuleOder_Year));
            orderList.Add(new KeyValuePair<SmartPlaylistSortOrderType, string>(SmartPlaylistSortOrderType.CREATED, Resources.String_SmartPlaylistRuleOder_ResistrationDate));
            orderList.Add(new KeyValuePair<SmartPlaylistSortOrderType, string>(SmartPlaylistSortOrderType.USER_RATING, Resources.String_SmartPlaylistRuleOder_Favatite));
            comboBoxSelectionMode.DisplayMember = "Value";
            comboBoxSelectionMode.ValueMember = "Key";
            comboBoxSelectionMode.DataSource = orderList;

            //scroll bar initial setting
            vScrollBar.Visible = false;
            // Starts at 0..1 and hidden; AddNewRule and DeleteSelectedRule reset Maximum once
            // there are more than ten rules.
            vScrollBar.Minimum = 0;
            vScrollBar.Maximum = 1;
            vScrollBar.Value = 0;

            //In case song order is set random.
            SongOrderCheckBoxEnabled();

            //コントロールを初期化済みにする
            _initialized = true;
        }

        /// <summary>
        /// プレイリストの編集モードに合わせて、フォーム表示を準備する
        /// </summary>
        private void SetPlaylistEditMode()
        {
            // For a new playlist the name group is removed and the form shrinks by the group's
            // height plus its top offset, so the remaining layout moves up.
            if (_editMode == AutoplaylistEditMode.Add)
            {
                groupBoxPlyalistInfo.Enabled = false;
                groupBoxPlyalistInfo.Visible = false;

                // Example: a group 50 pixels tall at Y 10 removes 60 pixels from the form height.
                int hideSize = (groupBoxPlyalistInfo.Height + groupBoxPlyalistInfo.Location.Y);
                this.Height -= hideSize;
            }
            else
            {
                // In edit mode the name group stays and the caption changes to the property title.
                this.Text = Resources.String_AutoPlaylistProperty;
            }

            // Adds a top anchor so the rules group keeps its top edge while AddNewRule and
            // DeleteSelectedRule change the form height.
            groupBoxRules.Anchor |= AnchorStyles.Top;
            // Recorded after the Add-mode shrink and before AddNewRule, so it is the height for
            // one rule panel.
            _minimumFormHeight = this.Height;
        }

        /// <summary>
        /// プロパティをコントロールに反映する
        /// </summary>
        private void ShowData()
        {
            // プレイリスト情報
            textBoxPlaylistName.Text = PlaylistName;
            // Saved so buttonOk_Click can restore it when the user clears the name.
            _orgPlaylistName = PlaylistName;

            // 抽出条件
            checkBoxUseRules.Checked = _editProperty.UseRules;
            // The two radio buttons are set explicitly as opposites so exactly one is checked.
            radioButtonAndMatch.Checked = _editProperty.AndMatch;
            radioButtonOrMatch.Checked = !_editProperty.AndMatch;

            // Panel 0 already exists from OnLoad, so only rules after the first need a new panel;
            // with an empty Rules list the single blank panel stays.
            for (int i = 0; i < _editProperty.Rules.Count; i++)
            {
                // Passing i appends at the end because the list holds exactly i panels at this
                // point.
                if (0 < i) AddNewRule(i);

                // Index i is valid here because the panel was just appended; extra saved rules
                // beyond MAX_RULE_COUNT would find no panel.
                _panelGroupList[i].SetRule(_editProperty.Rules[i]);
            }

            // 抽出曲の選択方法
            comboBoxSelectionMode.SelectedValue = _editProperty.SortOrder;
            // Assigning SelectedValue raises SelectedIndexChanged, which now runs
            // SongOrderCheckBoxEnabled since _initialized is true.
            checkBoxReverse.Checked = _editProperty.SortOrderReverce;

            // 抽出曲数・サイズの限定
            checkBoxExceedLimit.Checked = _editProperty.ExceedLimit;
            // The number is shown as text; the limit type below may then change the allowed length
            // in comboBoxLimitValue_SelectedIndexChanged.
            textBoxLimitValue.Text = _editProperty.LimitValue.ToString();
            comboBoxLimitValue.SelectedValue = _editProperty.LimitType;

            // その他
            checkBoxAutoUpdate.Checked = _editProperty.AutoUpdate;
        }
        #endregion

        #region イベントハンドラ
        #region ボタンOK
        /// <summary>
        /// 「OK」ボタンのクリックイベント処理
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Compileする検索条件を確定
            _editProperty.UseRules = (checkBoxUseRules.Checked);
            // The rule list is rebuilt from the panels in screen order, so deleted panels drop out
            // and inserts keep their place.
            _editProperty.Rules.Clear();
            foreach (PanelRuleGroup pnlGrp in _panelGroupList)
            {
                SmartPlaylistRuleRecord rule = pnlGrp.GetRule();

                //同期の条件変更
                if (rule.Target == SmartPlaylistTarget.SYNCHRONIZED)
                {
                    if (rule.Operator == SmartPlaylistOperatorType.Equal ||
                        rule.Operator == SmartPlaylistOperatorType.NotEqual)
                    {
                        _editProperty.Rules.Add(pnlGrp.GetRule());
                        continue;
                    }       
                }
                _editProperty.Rules.Add(pnlGrp.GetRule());
            }
            // AndMatch is taken from the And radio button alone; the Or button only mirrors it.
            _editProperty.AndMatch = (radioButtonAndMatch.Checked); // And or Or

            // 曲の選択方法
            _editProperty.SortOrder = (SmartPlaylistSortOrderType)comboBoxSelectionMode.SelectedValue;
            // Random order gets a seed and never a reverse flag; any other order clears the seed
            // and uses the reverse check box.
            if (_editProperty.SortOrder == SmartPlaylistSortOrderType.Random)
            {
                // 自動更新の値が前回値と同じ場合は、ランダムシードに新しい値を格納する
                if (_editProperty.AutoUpdate == checkBoxAutoUpdate.Checked)
                {
                    // A new seed is drawn only when the auto-update setting is unchanged; if the
                    // user toggled it, the stored seed is kept. This compares against the old
                    // AutoUpdate, so it must stay before that property is assigned below.
                    _editProperty.RandomSeed = new Random().Next();
                }
                // Forced off because the reverse box is disabled in random mode and its state is
                // ignored.
                _editProperty.SortOrderReverce = false;
            }
            else
            {
                _editProperty.RandomSeed = 0;
                _editProperty.SortOrderReverce = (checkBoxReverse.Checked);
            }

            // Assigned only after the random-seed check above has read the previous value.
            _editProperty.AutoUpdate = (checkBoxAutoUpdate.Checked);
            _editProperty.ExceedLimit = (checkBoxExceedLimit.Checked);
            _editProperty.LimitType = (SmartPlaylistLimitType)(comboBoxLimitValue.SelectedValue);
            // A negative result leaves the previous LimitValue in place.
            int value = textBoxLimitValue.ToInteger();
            if (value >= 0)
            {
                _editProperty.LimitValue = value;
            }

            // プレイリスト名
            if (_editMode == AutoplaylistEditMode.Add)
            {
                // Add mode ignores the name box and derives a name from the rules just stored.
                this.PlaylistName = this.CreateDefaultPlaylistName(_editProperty);
            }
            else
            {
                // Leading and trailing blanks are trimmed, so a name of only spaces counts as
                // empty.
                string playlistName = textBoxPlaylistName.Text.Trim();
                // The dialog stays open in this case, but _editProperty has already been updated
                // by the steps above.
                if (string.IsNullOrEmpty(playlistName))
                {
                    MessageBox.Show(Resources.String_AutoPlaylist_NoPlaylistName, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBoxPlaylistName.Text = _orgPlaylistName;
                    return;
                }
                this.PlaylistName = playlistName;
            }

            // Setting DialogResult to OK before Close is what tells the caller to read
            // PlaylistName and the edited property.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion

        #region ボタンCANCEL
        /// <summary>
		/// 「キャンセル」ボタンのクリックイベント処理
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// buttonCancel also has DialogResult Cancel in the designer, so the caller sees
			// Cancel.
			Close();
		}

        private void buttonAddNewRule_Click(object sender, EventArgs e)
        {
            UpdateAddDeleteButton();
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            UpdateAddDeleteButton();
        }
        #endregion

        #region ボタン利用可/不可
        private void checkBoxUseRules_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUseRuleGroupEnabled();
        }
        /// <summary>
        /// Every child of the rules group except the Use Rules check box, including the radio
        /// buttons, the scroll bar and the panel holding all rule panels, follows that check box.
        /// </summary>
        private void UpdateUseRuleGroupEnabled()
        {
            foreach (Control ctl in groupBoxRules.Controls)
            {
                // Children are matched by Name, so the check box itself is never disabled.
                if (ctl.Name != checkBoxUseRules.Name)
                {
                    ctl.Enabled = checkBoxUseRules.Checked;
                }
            }
        }
        #endregion

        /// <summary>
        /// グループ数増減
        /// </summary>
        private void AddNewRule(int position)
        {
            // At the limit the request is dropped silently; UpdateAddDeleteButton also disables
            // every add button then.
            if (_panelGroupList.Count >= MAX_RULE_COUNT)
                return;

            // Layout is suspended while panels are moved and renumbered, and resumed at the end.
            panelConditions.SuspendLayout();

            // Each panel raises its own auto-complete requests, routed through the form's cache.
            PanelRuleGroup newPanel = new PanelRuleGroup();  // 新しくグループを作成
            newPanel.AutoCompleteDataRequested += new SmartPlaylistAutoCompleteDataRequestEventHandler(newPanel_AutoCompleteDataRequested);
            newPanel.IconImageList = this.imgaeListKeyword;

            // A position at or past the end appends; otherwise the new panel goes just after the
            // panel at position.
            if (_panelGroupList.Count <= position) //末尾にグループを追加する場合
            {
                newPanel.Position = _panelGroupList.Count;  // Indexを設定
                // Tab order of the panel itself starts after the fixed controls, e.g. Position 2
                // gives TabIndex 7.
                newPanel.TabIndex = newPanel.Position + 5;   // タブのIndexを設定(+5はタブ移動が固定項目から始まるため)
                // Each panel reserves a block of MAX_RULE_COUNT tab indexes for its inner
                // controls, e.g. Position 2 starts at 10 + 2 * 20 = 50.
                newPanel.UpdateTabIndex( MAX_DISPLAY_ITEM_COUNT + newPanel.Position * MAX_RULE_COUNT);  // パネル内のタブのIndexを設定

                // Panels are stacked by height, so the appended panel sits directly under the last
                // one.
                newPanel.Top = _panelGroupList.Count * newPanel.Height;    // グループの位置を指定
                _panelGroupList.Add(newPanel);  // リストに追加
            }
            else //グループの終了ではない場合
            {
                // Example: with three panels, Add from panel 0 inserts the new one at index 1 and
                // the old 1 and 2 become 2 and 3.
                newPanel.Position = position + 1;    // グループのIndexを変更

                _panelGroupList.Insert(newPanel.Position, newPanel);   // リストに追加

                // After the insert every panel is renumbered so Position and tab order match list
                // order.
                int index = 0;
                foreach (PanelRuleGroup panelGroupAdd in _panelGroupList)
                {
                    panelGroupAdd.Position = index;               // Indexを設定
                    panelGroupAdd.TabIndex = panelGroupAdd.Position + 5;                 // タブのIndexを設定(+5はタブ移動が固定項目から始まるため)
                    panelGroupAdd.UpdateTabIndex(MAX_DISPLAY_ITEM_COUNT + index * MAX_RULE_COUNT);  // パネル内のタブのIndexを設定
                    // Only panels from the inserted index down need to move; panels above keep
                    // their Top.
                    if (position + 1 <= index)
                        panelGroupAdd.Top = panelGroupAdd.Height * index;
                    index++;
                }
            }

            // Auto-complete setup runs before the panel is shown, which may raise
            // AutoCompleteDataRequested on the form.
            newPanel.InitlializeAutoComplete();
            panelConditions.Controls.Add(newPanel);     // コントロールを追加
            newPanel.Visible = true;                    // 表示可にする
            // Add and delete requests from the panel arrive in Panel_ConditionCountChanged with
            // the panel's Position.
            newPanel.ConditionCountChanged += new PanelRuleGroup.ConditionCountChangedEventHandler(Panel_ConditionCountChanged);

            //Panel size adjustment
            panelConditions.Height = _panelGroupList.Count * newPanel.Height;

            //Form size Adjustment
            if (_panelGroupList.Count > 0 && _panelGroupList.Count <= MAX_DISPLAY_ITEM_COUNT)
            {
                // Up to ten rules the form grows, e.g. 4 rules make it _minimumFormHeight plus 3
                // panel heights.
                this.Height = _minimumFormHeight + (_panelGroupList.Count - 1) * newPanel.Height;
            }
            else 
            {
                // Past ten rules the form height stays and the scroll bar covers the rest;
                // LargeChange is 1, so the highest reachable value equals Maximum.
                vScrollBar.Visible = true;
                // Example: 13 rules give Maximum 3, so _firstDisplayIndex can reach 3 and show
                // rules 3 to 12.
                vScrollBar.Maximum = _panelGroupList.Count - MAX_DISPLAY_ITEM_COUNT;
            }

            // Panels outside the ten-row window are disabled, not hidden.
            UpdateShowPanelRuleGroup();

            panelConditions.ResumeLayout();
        }

        /// <summary>
        /// Position is a list index; the panel is removed from both panelConditions and the list,
        /// then the rest are restacked from the top.
        /// </summary>
        private void DeleteSelectedRule(int position)
        {
            panelConditions.SuspendLayout();

            PanelRuleGroup deletePanel = (PanelRuleGroup)_panelGroupList[position];

            // Read before removal and reused below as the uniform panel height.
            int deletePanelHeight = deletePanel.Height;

            panelConditions.Controls.Remove(deletePanel);
            _panelGroupList.RemoveAt(position);

            // Every remaining panel gets a new Position and Top in list order, closing the gap
            // left by the removed one.
            int index = 0;
            int top = 0;
            //For changing position and top
            foreach (PanelRuleGroup panelGroup in _panelGroupList)
            {
                panelGroup.Position = index;
                panelGroup.Top = top;
                index++;
                top +=  panelGroup.Height;
            }

            //Panel size adjustment
            panelConditions.Height = _panelGroupList.Count * deletePanelHeight;

            //Form height adjestment
            if (_panelGroupList.Count > 0 && _panelGroupList.Count <= MAX_DISPLAY_ITEM_COUNT)
            {
                // Back at ten or fewer rules the form shrinks to fit and the scroll bar is hidden.
                this.Height = _minimumFormHeight + (_panelGroupList.Count - 1) * deletePanelHeight;
                vScrollBar.Visible = false;
            }
            else
            {
                // Maximum shrinks with the list; _firstDisplayIndex is pulled back below if it now
                // points past the last full window.
                vScrollBar.Maximum = _panelGroupList.Count - MAX_DISPLAY_ITEM_COUNT;
            }

            //Scrollbar adjestment and panel top location adjustment
            if (_firstDisplayIndex > 0 && _firstDisplayIndex + MAX_DISPLAY_ITEM_COUNT > _panelGroupList.Count)
            {
                // Example: 12 rules scrolled to 2, delete one: 2 + 10 > 11, so the window moves
                // back to 1 and panelConditions drops one row.
                panelConditions.Top += _moveSize;
                _firstDisplayIndex--;
                vScrollBar.Value = _firstDisplayIndex;
            }

            UpdateShowPanelRuleGroup();

            panelConditions.ResumeLayout();
        }

        /// <summary>
        /// 追加ボタンまたは削除ボタンの有効状態を更新する
        /// </summary>
        private void UpdateAddDeleteButton()
        {
            //Deleteボタン
            if (_panelGroupList.Count == 1)
            {
                // Only the first panel's delete button is switched, so a single remaining rule
                // cannot be deleted.
                _panelGroupList[0].buttonDelete.Enabled = false;
            }
            else if (_panelGroupList.Count > 1)
            {
                _panelGroupList[0].buttonDelete.Enabled = true;
            }

            //Addボタン
            if (_panelGroupList.Count >= MAX_RULE_COUNT)
            {
                // At the limit all add buttons are disabled.
                foreach (var panelGroup in _panelGroupList)
                {
                    panelGroup.buttonAdd.Enabled = false;
                }
            }
            else if (!_panelGroupList[0].buttonAdd.Enabled)
            {
                // Add buttons are re-enabled only when the first one is off, i.e. after leaving
                // the limit.
                foreach (var panelGroup in _panelGroupList)
                {
                    panelGroup.buttonAdd.Enabled = true;
                }
            }
        }

        /// <summary>
        /// パネルリスト内の、表示するべきパネルを表示し、隠すべきパネルは隠す
        /// </summary>
        private void UpdateShowPanelRuleGroup()
        {
            // A panel is enabled only if its Position lies in the window from _firstDisplayIndex
            // up to ten rows later, e.g. window 3 enables Positions 3 to 12.
            foreach (var panelGroup in _panelGroupList)
            {
                if (panelGroup.Position >= _firstDisplayIndex && panelGroup.Position < _firstDisplayIndex + MAX_DISPLAY_ITEM_COUNT)
                {
                    // The check avoids setting Enabled again on panels that are already enabled.
                    if (!panelGroup.Enabled)
                        panelGroup.Enabled = true;
                }
                else
                {
                    panelGroup.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Any type other than Add is treated as a delete of the panel at e.Position.
        /// </summary>
        private void Panel_ConditionCountChanged(ConditionCountChangedEventArgs e)
        {
            if (e.Type == ConditionCountChangedTypes.Add)
            {
                AddNewRule(e.Position);
            }
            else
            {
                DeleteSelectedRule(e.Position);
            }

            UpdateAddDeleteButton();
        }

        /// <summary>
        /// Equal old and new values mean no movement, so nothing is shifted.
        /// </summary>
        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                // Moving down the list shifts the panel up, e.g. from 0 to 2 moves Top by -2 *
                // _moveSize.
                panelConditions.Top += _moveSize * (e.OldValue - e.NewValue);
                _firstDisplayIndex = e.NewValue;
                UpdateShowPanelRuleGroup();
            }
        }

        /// <summary>
        /// Events during data binding in InitializeControls and with no selection are ignored.
        /// </summary>
        private void comboBoxSelectionMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_initialized)                                          // 初期化を完了していない場合は何の処理もしない
                return;

            if (comboBoxSelectionMode.SelectedIndex < 0)
                return;

            SongOrderCheckBoxEnabled();
        }

        /// <summary>
        /// Random order has no direction, so the reverse check box is disabled for it and enabled
        /// for every other order.
        /// </summary>
        private void SongOrderCheckBoxEnabled()
        {
            SmartPlaylistSortOrderType playMode = (SmartPlaylistSortOrderType)comboBoxSelectionMode.SelectedValue;

            if (SmartPlaylistSortOrderType.Random == playMode)
            {
                checkBoxReverse.Enabled = false;
            }
            else
            {
                checkBoxReverse.Enabled = true;
            }
        }

        #region SmartPlaylistForm_Load
        /// <summary>
        /// Runs inside base.OnLoad, after OnLoad has created the first rule panel.
        /// </summary>
        private void SmartPlaylistForm_Load(object sender, EventArgs e)
        {
            // ShowData may add panels, so the add and delete buttons are refreshed after it.
            ShowData();
            UpdateAddDeleteButton();
        }
        #endregion
        #endregion
        #region OnLoad

        //RuleGroup's My PlayListNameLists maker
        private void newPanel_AutoCompleteDataRequested(object sender, SmartPlaylistAutoCompleteDataRequestEventArgs e)
        {
            //only when it doesn't have Dictionary key,call RECORD Information.
            if (AutoCompleteDataRequested != null)
            {
                // Only the first request for a target reaches the outside handler; its result is
                // cached even if the handler left the list unset.
                if (!_dictAutoCompleteDataList.ContainsKey(e.SmartPlaylistTarget))
                {
                    // The handler fills e in place, and that list is stored under the target.
                    AutoCompleteDataRequested(this, e);
                    _dictAutoCompleteDataList.Add(e.SmartPlaylistTarget, e.AutoCompleteDataList);    
                }
                else
                {
                    // Later requests get the same list instance from the cache.
                    e.AutoCompleteDataList = _dictAutoCompleteDataList[e.SmartPlaylistTarget];
                }
            }
        }

        /// <summary>
        /// デフォルトのプレイリスト名を作成する
        /// </summary>
        private string CreateDefaultPlaylistName(SmartPlaylistProperty editProperty)
        {
            // With rules switched off the name is built from an empty rule list and falls back to
            // the default name.
            IEnumerable<SmartPlaylistRuleRecord> rules = editProperty.UseRules ?
                editProperty.Rules : new List<SmartPlaylistRuleRecord>();
            string playlistName = Resources.String_DefaultAutoPlaylistName;

            // The name comes from a rule's value only when exactly one used rule has a text
            // target; numeric rules are not counted, so a genre rule plus a year rule still names
            // the playlist after the genre.
            if (rules.Count() > 0)
            {
                // 有効な抽出条件数と、最初に見つかった抽出条件の保持用
                int ruleValidCount = 0;
                SmartPlaylistRuleRecord ruleFirst = null;

                // 有効な抽出条件数と、最初に見つかった抽出条件を控える
                foreach (SmartPlaylistRuleRecord rule in rules)
                {
                    // Rules whose UseCondition is off neither count nor name the playlist.
                    if (!rule.UseCondition) continue; // この条件は利用しない

                    // Text targets are counted and remembered; the last one seen is kept, which is
                    // the only one when the count is 1.
                    switch (rule.Target)
                    {
                        case SmartPlaylistTarget.ALBUM_NAME:
                        case SmartPlaylistTarget.ARTIST_NAME:
                        case SmartPlaylistTarget.GENRE_NAME:
                        case SmartPlaylistTarget.PUBLISHER:
                        case SmartPlaylistTarget.COMPOSER_NAME:
                        case SmartPlaylistTarget.WRITER_NAME:
                        case SmartPlaylistTarget.DESCRIPTION:
                        case SmartPlaylistTarget.ENC_TYPE:
                        case SmartPlaylistTarget.AnalyzedResult:
                            // 条件の値は文字列
                            ruleFirst = rule;
                            ruleValidCount++;
                            break;
                        // Numeric targets leave the count unchanged.
                        default:
                            continue;
                    }
                }

                // 有効な抽出条件が1つで、条件が一致か等しい場合、その抽出条件の値(ジャンル名など)をプレイリスト名にする
                if (ruleValidCount == 1 && ruleFirst != null)
                {
                    // Only Included and Equal name the playlist; any other operator keeps the
                    // default name.
                    bool useBaseName = false;
                    switch (ruleFirst.Operator)
                    {
                        case SmartPlaylistOperatorType.Included:
                        case SmartPlaylistOperatorType.Equal:
                            useBaseName = true;
                            break;
                    }

                    // Example: one used rule GENRE_NAME Equal "Jazz" produces the name "Jazz"; an
                    // empty value keeps the default.
                    if (useBaseName)
                    {
                        switch (ruleFirst.Target)
                        {
                            // 文字列以外はデフォルト名(＝自動生成のプレイリスト)のまま
                            case SmartPlaylistTarget.ALBUM_TRACK:
                            case SmartPlaylistTarget.YEAR:
                            case SmartPlaylistTarget.FILE_SIZE:
                            case SmartPlaylistTarget.DURATION:
                            case SmartPlaylistTarget.SAMPLE_RATE:
                            case SmartPlaylistTarget.BIT_RATE:
                            case SmartPlaylistTarget.USER_RATING:
                                break;

                            // 文字列
                            case SmartPlaylistTarget.DESCRIPTION:
                            case SmartPlaylistTarget.GENRE_NAME:
                            case SmartPlaylistTarget.WRITER_NAME:
                            case SmartPlaylistTarget.COMPOSER_NAME:
                            case SmartPlaylistTarget.ALBUM_NAME:
                            case SmartPlaylistTarget.ARTIST_NAME:
                            case SmartPlaylistTarget.PUBLISHER:
                                if (!string.IsNullOrEmpty(ruleFirst.Value))
                                {
                                    // 条件の値(＝ジャンル名等)をそのままプレイリスト名にする
                                    playlistName = ruleFirst.Value;
                                }
                                break;

                            // 文字列(ただし特殊)
                            case SmartPlaylistTarget.ENC_TYPE:
                                // Enum.Parse throws if the stored value is not a member name of
                                // SmartPlaylistSelectableValue.
                                SmartPlaylistSelectableValue encType =
                                    (SmartPlaylistSelectableValue)Enum.Parse(typeof(SmartPlaylistSelectableValue), ruleFirst.Value);
                                playlistName = PanelRuleGroup.GetEncodeFormatName(encType);
                                break;

                            case SmartPlaylistTarget.AnalyzedResult:
                                // A value containing a comma names several categories and keeps
                                // the default name; a single one is mapped to its display text.
                                if (!string.IsNullOrEmpty(ruleFirst.Value))
                                {
                                    if (!ruleFirst.Value.Contains(","))
                                    {
                                        playlistName = changeCategoryNameForDisplay(ruleFirst.Value);
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            return playlistName;
        }

        /// <summary>
        /// カテゴリ名の物理名からリソース名に変換する(ex.Silent⇔サイレント)
        /// </summary>
        private string changeCategoryNameForDisplay(string origin)
        {
            // Linear search of _categoryNameTable, which pairs the engine's category names with
            // their resource display strings.
            foreach (var entry in _categoryNameTable) 
            {
                // Matching is exact and case-sensitive.
                if (entry.Key.Equals(origin))
                {
                    return entry.Value;
                }
            }
            // Names not in the table are returned unchanged.
            return origin;
        }
        #endregion
        /// <summary>
        /// 抽出曲数・サイズの限定を使用するかどうか
        /// </summary>
        private void checkBoxExceedLimit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLimitSettingEnabled();
        }
        /// <summary>
        /// Every child of the limit group except the Exceed Limit check box follows that check box.
        /// </summary>
        private void UpdateLimitSettingEnabled()
        {
            foreach (Control ctl in groupBoxExceedLimit.Controls)
            {
                if (checkBoxExceedLimit.Name != ctl.Name)
                {
                    ctl.Enabled = checkBoxExceedLimit.Checked;
                }
            }
        }

        /// <summary>
        /// Megabytes allow five digits up to 99999; every other unit allows four digits up to 9999.
        /// </summary>
        private void comboBoxLimitValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_initialized)                                          // 初期化を完了していない場合は何の処理もしない
                return;

            // SelectedItem is the bound KeyValuePair, so the cast matches the list built in
            // InitializeControls.
            KeyValuePair<SmartPlaylistLimitType, string> item = (KeyValuePair<SmartPlaylistLimitType, string>)comboBoxLimitValue.SelectedItem;
            if (item.Key == SmartPlaylistLimitType.MegaBytes)
            {
                textBoxLimitValue.MaxLength = 5;
                textBoxLimitValue.MaxValue = 99999;
            }
            else
            {
                textBoxLimitValue.MaxLength = 4;
                textBoxLimitValue.MaxValue = 9999;
            }
            // Text longer than the new limit is cut from the right, e.g. "12345" becomes "1234"
            // when switching from megabytes to songs.
            if (textBoxLimitValue.Text.Length > textBoxLimitValue.MaxLength)
            {
                string adjustValue = textBoxLimitValue.Text.Substring(0, textBoxLimitValue.MaxLength);
                textBoxLimitValue.Text = adjustValue;
            }
        }
    }
}
