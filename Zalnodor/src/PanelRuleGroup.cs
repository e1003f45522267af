/*
 * Implements one row of a smart playlist rule editor as a WinForms user control. The row has a use
 * checkbox, a target combo (first key), an operator combo (third key), and value editors that are
 * shown or hidden to suit the chosen target and operator. Changing the target rebuilds the
 * operator list and then calls SetSecondKeyControl to show the matching value editor. Changing the
 * operator calls SetForthKeyControl, which swaps the date editors. SetRule writes a
 * SmartPlaylistRuleRecord into these controls, and GetRule reads them back, converting and
 * clamping the values. The Add and Delete buttons report this row's Position through
 * ConditionCountChanged, and autocomplete suggestions are pulled from the owner through
 * AutoCompleteDataRequested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Music.Database;
using Zalnodor.Properties;
using Zalnodor.Utility;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// Rows sort by Position alone through IComparable; no other state takes part in the
    /// comparison.
    /// </summary>
    public class PanelRuleGroup : UserControl, IComparable<PanelRuleGroup>
    {
        #region Events

        //!< 条件行数変更イベント Add, Delete
        public delegate void ConditionCountChangedEventHandler(ConditionCountChangedEventArgs e);
        /// <summary>
        /// Raised only by buttonAdd_Click and buttonDelete_Click, and only while a handler is
        /// attached; the args carry this row's Position and whether a row is to be added or
        /// deleted.
        /// </summary>
        public event ConditionCountChangedEventHandler ConditionCountChanged;

        /// <summary>
        /// Raised from AutoCompleteDataRequestEvent when a string target needs suggestions; the
        /// handler fills AutoCompleteDataList on the args, and leaving it null turns autocomplete
        /// off for the text box.
        /// </summary>
        public event SmartPlaylistAutoCompleteDataRequestEventHandler AutoCompleteDataRequested;

        #endregion Events

        // Fields
        private bool _initialized = false;
        /// <summary>
        /// Icons for comboBoxSecondKey_DrawItem, matched to list items by index; when null, items
        /// are drawn as text only.
        /// </summary>
        private IxdavoImgaeList _imageList = null;
        /// <summary>
        /// Row index assigned by the owner; it is passed in ConditionCountChanged args and is the
        /// only key used by CompareTo.
        /// </summary>
        private int _position = 0;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// These controls are public, so the owner can reach the checkbox, both key combos and both
        /// buttons directly.
        /// </summary>
        public IxdavoFocusCheckBox checkBoxUseCondition;
        public ComboBox comboBoxFirstKey;
        public IxdavoSmartPlaylistTextBox textBoxSecondKeyString;
        public ComboBox comboBoxThirdKey;
        public Button buttonAdd;
        public Button buttonDelete;
        /// <summary>
        /// Value editor for FILE_SIZE, SAMPLE_RATE and BIT_RATE, shown together with labelUnit,
        /// which displays the unit text.
        /// </summary>
        private IxdavoNumericTextBox textBoxNumberValue;
        private Label labelUnit;
        /// <summary>
        /// List value editor: it holds the encoding formats for ENC_TYPE or a single entry for
        /// SYNCHRONIZED, and other targets unbind it by setting DataSource to null.
        /// </summary>
        private ComboBox comboBoxSecondKey;
        private IxdavoDurationTextBox textBoxDuration;
        /// <summary>
        /// Count entered for the Within and NotWithin operators on date targets, paired with
        /// comboBoxDate for the unit.
        /// </summary>
        private IxdavoNumericTextBox textBoxDate;
        private ComboBox comboBoxDate;
        private IxdavoStarRatingButton starRatingButton;
        /// <summary>
        /// Editor for AnalyzedResult; each boolean item maps to one bit of the flag that SetRule
        /// and GetRule convert to and from rule.Value.
        /// </summary>
        private SongCategoryComboBox songCategoryCombo;

        /// <summary>
        /// Constructor (default)
        /// </summary>
        public PanelRuleGroup()
        {
            // The designer controls and their event handlers must exist before InitilaizeControls
            // binds data to them.
            this.InitializeComponent();
            // Fills the combos and sets up the default AnalyzedResult rule; _initialized is set at
            // its end, so selection events raised while it runs are ignored by the handlers.
            this.InitilaizeControls();
        }

        /// <summary>
        /// 比較を行う
        /// </summary>
        /// <returns></returns>
        public virtual int CompareTo(PanelRuleGroup prg)
        {
            // Only Position is compared, for example 2 against 5 gives a negative result; a null
            // prg throws NullReferenceException.
            return Position.CompareTo(prg.Position);
        }

        /// <summary>
        /// The ImageList of the control to display icons.
        /// </summary>
        public IxdavoImgaeList IconImageList
        {
            get
            {
                return _imageList;
            }
            set
            {
                _imageList = value;
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        public int Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        /// <summary>
        /// 整列順の更新を行う
        /// </summary>
        /// <returns></returns>
        public void UpdateTabIndex(int startIndex)
        {
            // Gives the row's controls consecutive tab stops starting at startIndex, in an order
            // that depends on the UI language.
            Control[] controls = null;
            System.Globalization.CultureInfo info = System.Globalization.CultureInfo.CurrentUICulture;
            // When the UI language is "ja", the operator combo comes after the value editors; for
            // every other language it follows the target combo directly.
            string langCode = info.TwoLetterISOLanguageName.ToLower();
            if (langCode == "ja")
            {
                controls = new Control[]{
                    this.checkBoxUseCondition,
                    this.comboBoxFirstKey,
                    this.starRatingButton,
                    this.textBoxNumberValue,
                    this.textBoxSecondKeyString,
                    this.textBoxDate,
                    this.comboBoxDate,
                    this.comboBoxSecondKey,
                    this.textBoxDuration,
                    this.songCategoryCombo,
                    this.comboBoxThirdKey,
                    this.buttonDelete,
                    this.buttonAdd
                };
            }
            else
            {
                controls = new Control[]{
                    this.checkBoxUseCondition,
                    this.comboBoxFirstKey,
                    this.comboBoxThirdKey,
                    this.starRatingButton,
                    this.textBoxNumberValue,
                    this.textBoxSecondKeyString,
                    this.textBoxDate,
                    this.comboBoxDate,
                    this.comboBoxSecondKey,
                    this.textBoxDuration,
                    this.songCategoryCombo,
                    this.buttonDelete,
                    this.buttonAdd
                };
            }

            // Both lists hold 13 controls, so a startIndex of 10 assigns 10 through 22, and the
            // next row can start at startIndex + 13. labelUnit is not in either list and keeps its
            // own TabIndex.
            int tabIndex = startIndex;
            foreach (Control control in controls)
            {
                control.TabIndex = tabIndex++;
            }
        }

        #region User methods

        /// <summary>
        /// コントロール初期化
        /// </summary>
        private void InitilaizeControls()
        {
            //第一キーの生成
            List<KeyValuePair<SmartPlaylistTarget, string>> firstKeyValues = new List<KeyValuePair<SmartPlaylistTarget, string>>();
            // The order of these entries is the order shown in the target dropdown; AnalyzedResult
            // is first and is also the default.
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.AnalyzedResult, Resources.String_SmartPlaylistRule1_AnalysisResult));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.ARTIST_NAME, Resources.String_SmartPlaylistRule1_Artist));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.ALBUM_NAME, Resources.String_SmartPlaylistRule1_Album));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.GENRE_NAME, Resources.String_SmartPlaylistRule1_Genre));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.ALBUM_TRACK, Resources.String_SmartPlaylistRule1_TrackNo));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.PUBLISHER, Resources.String_SmartPlaylistRule1_Publisher));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.YEAR, Resources.String_SmartPlaylistRule1_Year));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.FILE_SIZE, Resources.String_SmartPlaylistRule1_FileSize));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.DESCRIPTION, Resources.String_SmartPlaylistRule1_Comment));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.DURATION, Resources.String_SmartPlaylistRule1_Duration));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.ENC_TYPE, Resources.String_SmartPlaylistRule1_EncodeFormat));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.SAMPLE_RATE, Resources.String_SmartPlaylistRule1_SamplingRate));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.BIT_RATE, Resources.String_SmartPlaylistRule1_BitRate));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.USER_RATING, Resources.String_SmartPlaylistRule1_Favarite));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.WRITER_NAME, Resources.String_SmartPlaylistRule1_SongWriter));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.COMPOSER_NAME, Resources.String_SmartPlaylistRule1_Composer));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.CREATED, Resources.String_SmartPlaylistRule1_ResistrationDate));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.FILE_CREATE_DATE, Resources.String_SmartPlaylistRule1_CreationDate));
            firstKeyValues.Add(new KeyValuePair<SmartPlaylistTarget, string>(SmartPlaylistTarget.SYNCHRONIZED, Resources.String_SmartPlaylistRule1_Synchronized));

            // The member names are set before DataSource, so the binding uses each pair's text for
            // display and its SmartPlaylistTarget key for SelectedValue, which the rest of the
            // class casts directly.
            this.comboBoxFirstKey.DisplayMember = "Value";
            this.comboBoxFirstKey.ValueMember = "Key";
            this.comboBoxFirstKey.DataSource = firstKeyValues;

            // The designer leaves the box unchecked, so this raises CheckedChanged, and
            // UpdateUseRuleEnebled then enables the row's other controls.
            this.checkBoxUseCondition.Checked = true;

            //初期設定：
            this.comboBoxFirstKey.SelectedValue = SmartPlaylistTarget.AnalyzedResult;

            //第二キー、第三キーの初期化
            SetThirdKeyComboBoxList(SmartPlaylistTarget.AnalyzedResult);
            // The operator list has to be bound before this line, because
            // comboBoxThirdKey.SelectedValue is unboxed here; for AnalyzedResult the first
            // operator is Equal.
            SetSecondKeyControl((SmartPlaylistTarget)this.comboBoxFirstKey.SelectedValue, (SmartPlaylistOperatorType)this.comboBoxThirdKey.SelectedValue);

            //ドロップダウン一覧アイテム描画イベント設定
            this.comboBoxSecondKey.DrawItem += new DrawItemEventHandler(comboBoxSecondKey_DrawItem);

            // Sound Navigator action are always default to "Include in smart playlist"
            this.songCategoryCombo.Items[0] = true;

            // From this point on, the SelectedIndexChanged handlers respond; everything above set
            // up the controls without triggering them.
            this._initialized = true;
        }

        /// <summary>
        /// 第三キーの構築処理
        /// </summary>
        /// <param name="key_id"></param>
        private void SetThirdKeyComboBoxList(SmartPlaylistTarget keyId)
        {
            //第三キーの生成
            List<KeyValuePair<SmartPlaylistOperatorType, string>> thirdKeyValues = new List<KeyValuePair<SmartPlaylistOperatorType, string>>();

            //絞り込み条件の企画
            switch (keyId)
            {
                // Text targets can be matched by contains, not contains, is and is not.
                case SmartPlaylistTarget.ARTIST_NAME:
                case SmartPlaylistTarget.ALBUM_NAME:
                case SmartPlaylistTarget.GENRE_NAME:
                case SmartPlaylistTarget.PUBLISHER:
                case SmartPlaylistTarget.DESCRIPTION:
                case SmartPlaylistTarget.WRITER_NAME:
                case SmartPlaylistTarget.COMPOSER_NAME:

                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Included, Resources.String_SmartPlaylistRule3_Contains));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.NotIncluded, Resources.String_SmartPlaylistRule3_NotContains));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Equal, Resources.String_SmartPlaylistRule3_Is));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.NotEqual, Resources.String_SmartPlaylistRule3_IsNot));

                    break;

                // number
                case SmartPlaylistTarget.FILE_SIZE:

                    // File size can only be compared as greater than or less than.
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Bigger, Resources.String_SmartPlaylistRule3_GreaterThan));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Smaller, Resources.String_SmartPlaylistRule3_LessThan));

                    break;
                // number
                case SmartPlaylistTarget.ALBUM_TRACK:
                // Ordered numeric targets, including duration and star rating, support equality as
                // well as greater and less than.
                case SmartPlaylistTarget.YEAR:
                case SmartPlaylistTarget.DURATION:
                case SmartPlaylistTarget.SAMPLE_RATE:
                case SmartPlaylistTarget.BIT_RATE:
                case SmartPlaylistTarget.USER_RATING:

                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Equal, Resources.String_SmartPlaylistRule3_Is));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.NotEqual, Resources.String_SmartPlaylistRule3_IsNot));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Bigger, Resources.String_SmartPlaylistRule3_GreaterThan));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Smaller, Resources.String_SmartPlaylistRule3_LessThan));

                    break;
                // list
                case SmartPlaylistTarget.ENC_TYPE:

                    // Encoding format is picked from a fixed list, so only is and is not apply.
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Equal, Resources.String_SmartPlaylistRule3_Is));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.NotEqual, Resources.String_SmartPlaylistRule3_IsNot));

                    break;

                // date
                case SmartPlaylistTarget.CREATED:
                // Date targets add before and after, plus within and not within a number of days,
                // weeks or months, which switch on the count and unit editors in
                // SetForthKeyControl.
                case SmartPlaylistTarget.FILE_CREATE_DATE:
                case SmartPlaylistTarget.SYNCHRONIZED:

                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Equal, Resources.String_SmartPlaylistRule3_Is));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.NotEqual, Resources.String_SmartPlaylistRule3_IsNot));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Before, Resources.String_SmartPlaylistRule3_Before));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.After, Resources.String_SmartPlaylistRule3_After));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Within, Resources.String_SmartPlaylistRule3_InTheLast));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.NotWithin, Resources.String_SmartPlaylistRule3_NotInTheLast));

                    break;
                // list
                case SmartPlaylistTarget.AnalyzedResult:

                    // The analysed category set supports only is and is not.
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.Equal, Resources.String_SmartPlaylistRule3_Is));
                    thirdKeyValues.Add(new KeyValuePair<SmartPlaylistOperatorType, string>(SmartPlaylistOperatorType.NotEqual, Resources.String_SmartPlaylistRule3_IsNot));

                    break;

            }

            // Clearing DataSource first keeps the old list from being rebound with the new member
            // names. Binding the new list moves the selection, so once _initialized is set,
            // comboBoxThirdKey_SelectedIndexChanged can run here and call SetForthKeyControl
            // before this method returns.
            this.comboBoxThirdKey.DataSource = null;
            this.comboBoxThirdKey.DisplayMember = "Value";
            this.comboBoxThirdKey.ValueMember = "Key";
            this.comboBoxThirdKey.DataSource = thirdKeyValues;
            // Tag records which target this operator list was built for.
            // comboBoxFirstKey_SelectedIndexChanged compares against it, so the list is rebuilt
            // and the chosen operator reset only when the target actually changes.
            this.comboBoxThirdKey.Tag = keyId;
        }

        /// <summary>
        /// 第二Keyの構築処理
        /// </summary>
        /// <param name="keyId"></param>
        /// <param name="thirdKeyId"></param>
        private void SetSecondKeyControl(SmartPlaylistTarget keyId, SmartPlaylistOperatorType thirdKeyId)
        {
            // Shows the value editor that fits keyId and hides the others each branch names.
            // Editors are reset to default values, so calling this replaces whatever the user had
            // entered.
            switch (keyId)
            {
                case SmartPlaylistTarget.ARTIST_NAME:
                case SmartPlaylistTarget.ALBUM_NAME:
                case SmartPlaylistTarget.GENRE_NAME:
                case SmartPlaylistTarget.ALBUM_TRACK:
                case SmartPlaylistTarget.PUBLISHER:
                case SmartPlaylistTarget.YEAR:
                case SmartPlaylistTarget.DESCRIPTION:
                case SmartPlaylistTarget.WRITER_NAME:
                case SmartPlaylistTarget.COMPOSER_NAME:

                    // ALBUM_TRACK and YEAR share the text box with the string targets;
                    // InitializeStringTextBox switches it to digits only for them.
                    this.textBoxSecondKeyString.Visible = true;
                    switch (keyId)
                    {
                        case SmartPlaylistTarget.ARTIST_NAME:
                        case SmartPlaylistTarget.ALBUM_NAME:
                        case SmartPlaylistTarget.GENRE_NAME:
                        case SmartPlaylistTarget.ALBUM_TRACK:
                        case SmartPlaylistTarget.PUBLISHER:
                        case SmartPlaylistTarget.YEAR:
                        case SmartPlaylistTarget.DESCRIPTION:
                        case SmartPlaylistTarget.WRITER_NAME:
                        case SmartPlaylistTarget.COMPOSER_NAME:

                            // Resets the text box for this target, setting its length limit,
                            // default text and autocomplete source.
                            InitializeStringTextBox(keyId);
                            break;
                    }

                    // other components
                    this.textBoxNumberValue.Visible = false;
                    this.labelUnit.Visible = false;
                    this.comboBoxSecondKey.Visible = false;
                    this.comboBoxSecondKey.DataSource = null;
                    this.textBoxDuration.Visible = false;
                    this.textBoxDate.Visible = false;
                    this.comboBoxDate.Visible = false;
                    this.starRatingButton.Visible = false;
                    this.songCategoryCombo.Visible = false;

                    break;

                // number
                case SmartPlaylistTarget.FILE_SIZE:

                    // The length limit is set before the default text is written.
                    InitializeNumericTextBox(keyId);

                    // Size starts at 0 and is shown with the MB unit label; GetRule stores the
                    // number as typed, without converting units.
                    this.textBoxNumberValue.Text = "0";
                    this.textBoxNumberValue.Visible = true;
                    this.labelUnit.Text = Resources.String_SmartPlaylistRule2_Uint_MB;
                    this.labelUnit.Visible = true;

                    // other components
                    this.textBoxSecondKeyString.Visible = false;
                    this.textBoxSecondKeyString.Text = string.Empty;
                    this.comboBoxSecondKey.Visible = false;
                    this.comboBoxSecondKey.DataSource = null;
                    this.textBoxDuration.Visible = false;
                    this.textBoxDate.Visible = false;
                    this.comboBoxDate.Visible = false;
                    this.starRatingButton.Visible = false;
                    this.songCategoryCombo.Visible = false;

                    break;

                // timespan
                case SmartPlaylistTarget.DURATION:

                    // Duration starts at zero; GetRule stores IntegerNumber as decimal text.
                    this.textBoxDuration.IntegerNumber = 0;
                    this.textBoxDuration.Visible = true;

                    // other components
                    this.textBoxSecondKeyString.Visible = false;
                    this.textBoxSecondKeyString.Text = string.Empty;
                    this.textBoxNumberValue.Visible = false;
                    this.labelUnit.Visible = false;
                    this.comboBoxSecondKey.Visible = false;
                    this.comboBoxSecondKey.DataSource = null;
                    this.textBoxDate.Visible = false;
                    this.comboBoxDate.Visible = false;
                    this.starRatingButton.Visible = false;
                    this.songCategoryCombo.Visible = false;

                    break;

                // number
                case SmartPlaylistTarget.SAMPLE_RATE:

                    InitializeNumericTextBox(keyId);

                    // Sample rate defaults to 44100 with the Hz unit label.
                    this.textBoxNumberValue.Text = "44100";
                    this.textBoxNumberValue.Visible = true;
                    this.labelUnit.Text = Resources.String_SmartPlaylistRule2_Uint_Hz;
                    this.labelUnit.Visible = true;

                    // other components
                    this.textBoxSecondKeyString.Visible = false;
                    this.textBoxSecondKeyString.Text = string.Empty;
                    this.comboBoxSecondKey.Visible = false;
                    this.comboBoxSecondKey.DataSource = null;
                    this.textBoxDuration.Visible = false;
                    this.textBoxDate.Visible = false;
                    this.comboBoxDate.Visible = false;
                    this.starRatingButton.Visible = false;
                    this.songCategoryCombo.Visible = false;

                    break;

                // number
                case SmartPlaylistTarget.BIT_RATE:

                    InitializeNumericTextBox(keyId);

                    // Bit rate defaults to 128 with the kbps unit label; InitializeNumericTextBox
                    // limits it to 4 digits.
                    this.textBoxNumberValue.Text = "128";
                    this.textBoxNumberValue.Visible = true;
                    this.labelUnit.Text = Resources.String_SmartPlaylistRule2_Uint_kbps;
                    this.labelUnit.Visible = true;

                    // other components
                    this.textBoxSecondKeyString.Visible = false;
                    this.textBoxSecondKeyString.Text = string.Empty;
                    this.comboBoxSecondKey.Visible = false;
                    this.comboBoxSecondKey.DataSource = null;
                    this.textBoxDuration.Visible = false;
                    this.textBoxDate.Visible = false;
                    this.comboBoxDate.Visible = false;
                    this.starRatingButton.Visible = false;
                    this.songCategoryCombo.Visible = false;

                    break;

                // stars
                case SmartPlaylistTarget.USER_RATING:

                    // Rating defaults to all 5 stars, which is the NumberOfStars the designer
                    // sets.
                    this.starRatingButton.SelectedStars = 5;
                    this.starRatingButton.Visible = true;

                    // other components
                    this.textBoxSecondKeyString.Visible = false;
                    this.textBoxSecondKeyString.Text = string.Empty;
                    this.textBoxNumberValue.Visible = false;
                    this.labelUnit.Visible = false;
                    this.comboBoxSecondKey.Visible = false;
                    this.comboBoxSecondKey.DataSource = null;
                    this.textBoxDuration.Visible = false;
                    this.textBoxDate.Visible = false;
                    this.comboBoxDate.Visible = false;
                    this.songCategoryCombo.Visible = false;

                    break;

                // list
                case SmartPlaylistTarget.ENC_TYPE:
                    {
                        // Unbinding before the member names and new list are set keeps the old
                        // items out of the rebinding.
                        this.comboBoxSecondKey.DataSource = null;

                        List<KeyValuePair<SmartPlaylistSelectableValue, string>> encTypeValues = new List<KeyValuePair<SmartPlaylistSelectableValue, string>>();

                        // Item order MP3, WMA, M4A, WAV, FLAC fixes the indexes, and
                        // comboBoxSecondKey_DrawItem picks icons from _imageList by the same
                        // index.
                        encTypeValues.Add(new KeyValuePair<SmartPlaylistSelectableValue, string>(SmartPlaylistSelectableValue.MP3, GetEncodeFormatName(SmartPlaylistSelectableValue.MP3)));
                        encTypeValues.Add(new KeyValuePair<SmartPlaylistSelectableValue, string>(SmartPlaylistSelectableValue.WMA, GetEncodeFormatName(SmartPlaylistSelectableValue.WMA)));
                        encTypeValues.Add(new KeyValuePair<SmartPlaylistSelectableValue, string>(SmartPlaylistSelectableValue.M4A, GetEncodeFormatName(SmartPlaylistSelectableValue.M4A)));
                        encTypeValues.Add(new KeyValuePair<SmartPlaylistSelectableValue, string>(SmartPlaylistSelectableValue.WAV, GetEncodeFormatName(SmartPlaylistSelectableValue.WAV)));
                        encTypeValues.Add(new KeyValuePair<SmartPlaylistSelectableValue, string>(SmartPlaylistSelectableValue.FLAC, GetEncodeFormatName(SmartPlaylistSelectableValue.FLAC)));

                        this.comboBoxSecondKey.DisplayMember = "Value";
                        this.comboBoxSecondKey.ValueMember = "Key";
                        this.comboBoxSecondKey.DataSource = encTypeValues;
                        this.comboBoxSecondKey.Visible = true;
                        // The Tag keeps the target and operator pair together with the bound list.
                        this.comboBoxSecondKey.Tag = new AutoplaylistThirdKeySubData(keyId, thirdKeyId);
                        // In Normal mode the system draws the items, so comboBoxSecondKey_DrawItem
                        // is only called when DrawMode is one of the owner-draw modes.
                        this.comboBoxSecondKey.DrawMode = DrawMode.Normal;

                        // other components
                        this.textBoxSecondKeyString.Visible = false;
                        this.textBoxSecondKeyString.Text = string.Empty;
                        this.textBoxNumberValue.Visible = false;
                        this.labelUnit.Visible = false;
                        this.textBoxDuration.Visible = false;
                        this.textBoxDate.Visible = false;
                        this.comboBoxDate.Visible = false;
                        this.starRatingButton.Visible = false;
                        this.songCategoryCombo.Visible = false;
                    }

                    break;

                // date
                case SmartPlaylistTarget.CREATED:
                case SmartPlaylistTarget.FILE_CREATE_DATE:
                case SmartPlaylistTarget.SYNCHRONIZED:

                    // Sets up the text box for dates, prefilled with today's date in the current
                    // culture's short format.
                    InitializeStringTextBox(keyId);

                    // case changed
                    if (keyId == SmartPlaylistTarget.SYNCHRONIZED)
                    {
                        // Synchronized equality is chosen from a one-entry list whose key is None;
                        // GetRule stores "-" for it rather than a date.
                        this.comboBoxSecondKey.DataSource = null;

                        // initialize synchronized value list
                        List<KeyValuePair<SmartPlaylistSelectableValue, string>> synchronizedValues = new List<KeyValuePair<SmartPlaylistSelectableValue, string>>();

                        synchronizedValues.Add(new KeyValuePair<SmartPlaylistSelectableValue, string>(SmartPlaylistSelectableValue.None, Resources.String_SmartPlaylistRule2_Synchronized));

                        this.comboBoxSecondKey.DrawMode = DrawMode.Normal;
                        this.comboBoxSecondKey.DisplayMember = "Value";
                        this.comboBoxSecondKey.ValueMember = "Key";
                        this.comboBoxSecondKey.DataSource = synchronizedValues;
                    }
                    else
                    {
                        this.comboBoxSecondKey.DataSource = null;
                    }

                    // The operator decides which date editor is shown: a count plus unit for the
                    // range operators, the date text box otherwise, and the one-entry combo for
                    // synchronized equality.
                    switch (thirdKeyId)
                    {
                        // comboBoxDate is only made visible here; its unit list is bound by
                        // SetForthKeyControl.
                        case SmartPlaylistOperatorType.Within:
                        case SmartPlaylistOperatorType.NotWithin:

                            // day, week, move
                            this.textBoxDate.Visible = true;
                            this.comboBoxDate.Visible = true;

                            this.comboBoxSecondKey.Visible = false;

                            break;

                        // For SYNCHRONIZED with Equal or NotEqual, both the date text box and the
                        // combo become visible here, whereas SetForthKeyControl shows only the
                        // combo for the same case.
                        case SmartPlaylistOperatorType.Equal:
                        case SmartPlaylistOperatorType.NotEqual:

                            // datetimepicker
                            this.textBoxSecondKeyString.Visible = true;

                            // synced - calculate mode 
                            if (keyId == SmartPlaylistTarget.SYNCHRONIZED)
                            {
                                this.comboBoxSecondKey.Visible = true;
                            }

                            break;

                        default:
                            // datetimepicker
                            this.textBoxSecondKeyString.Visible = true;
                            this.comboBoxSecondKey.Visible = false;

                            break;
                    }

                    // other components
                    this.textBoxNumberValue.Visible = false;
                    this.labelUnit.Visible = false;
                    this.textBoxDuration.Visible = false;
                    this.starRatingButton.Visible = false;
                    this.songCategoryCombo.Visible = false;

                    break;

                // list
                case SmartPlaylistTarget.AnalyzedResult:
                    {
                        // The category items are not reset here, so the flags already ticked stay
                        // as they were when the target switches back to AnalyzedResult.
                        this.comboBoxSecondKey.DataSource = null;

                        this.songCategoryCombo.Visible = true;

                        // other components
                        this.comboBoxSecondKey.Visible = false;
                        this.textBoxSecondKeyString.Visible = false;
                        this.textBoxSecondKeyString.Text = string.Empty;
                        this.textBoxNumberValue.Visible = false;
                        this.labelUnit.Visible = false;
                        this.textBoxDate.Visible = false;
                        this.comboBoxDate.Visible = false;
                        this.textBoxDuration.Visible = false;
                        this.starRatingButton.Visible = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Forth key contoler set up.
        /// </summary>
        /// <param name="keyId"></param>
        /// <param name="thirdKeyId"></param>
        private void SetForthKeyControl(SmartPlaylistTarget firtstKeyId, SmartPlaylistOperatorType thirdKeyId)
        {
            // Responds only to date targets; for any other target an operator change leaves the
            // editors as SetSecondKeyControl left them.
            switch (firtstKeyId)
            {
                // date
                case SmartPlaylistTarget.CREATED:
                case SmartPlaylistTarget.FILE_CREATE_DATE:
                case SmartPlaylistTarget.SYNCHRONIZED:

                    switch (thirdKeyId)
                    {
                        case SmartPlaylistOperatorType.Within:
                        case SmartPlaylistOperatorType.NotWithin:

                            // set up combobox
                            List<KeyValuePair<SmartPlaylistDateUnit, string>> dateUnitValues = new List<KeyValuePair<SmartPlaylistDateUnit, string>>();

                            // The unit list is rebuilt and rebound on every range operator
                            // selection, which moves the selection back to Day.
                            dateUnitValues.Add(new KeyValuePair<SmartPlaylistDateUnit, string>(SmartPlaylistDateUnit.Day, Resources.String_SmartPlaylistRule3_Days));
                            dateUnitValues.Add(new KeyValuePair<SmartPlaylistDateUnit, string>(SmartPlaylistDateUnit.Week, Resources.String_SmartPlaylistRule3_Weeks));
                            dateUnitValues.Add(new KeyValuePair<SmartPlaylistDateUnit, string>(SmartPlaylistDateUnit.Month, Resources.String_SmartPlaylistRule3_Months));

                            this.comboBoxDate.DisplayMember = "Value";
                            this.comboBoxDate.ValueMember = "Key";
                            this.comboBoxDate.DataSource = dateUnitValues;

                            // Together with the rebinding above, the range editor starts at "1"
                            // Day.
                            this.textBoxDate.Text = "1";

                            // set up visibility
                            this.comboBoxDate.Visible = true;
                            this.textBoxDate.Visible = true;

                            this.comboBoxSecondKey.Visible = false;
                            this.textBoxSecondKeyString.Visible = false;

                            break;

                        case SmartPlaylistOperatorType.Equal:
                        case SmartPlaylistOperatorType.NotEqual:

                            // synced calcmode
                            if (firtstKeyId == SmartPlaylistTarget.SYNCHRONIZED)
                            {
                                this.textBoxSecondKeyString.Visible = false;
                                this.comboBoxSecondKey.Visible = true;
                            }
                            else // others
                            {
                                this.textBoxSecondKeyString.Visible = true;
                                this.comboBoxSecondKey.Visible = false;
                            }

                            this.comboBoxDate.Visible = false;
                            this.textBoxDate.Visible = false;

                            break;

                        // Before and After use only the date text box.
                        default:

                            this.textBoxSecondKeyString.Visible = true;
                            this.comboBoxDate.Visible = false;
                            this.textBoxDate.Visible = false;
                            this.comboBoxSecondKey.Visible = false;

                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// "Add"ボタンのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // The handler receives this row's Position with Add; where the new row goes is up to
            // the handler.
            if (this.ConditionCountChanged != null)
            {
                ConditionCountChangedEventArgs args = new ConditionCountChangedEventArgs(Position, ConditionCountChangedTypes.Add);
                this.ConditionCountChanged(args);
            }
        }

        /// <summary>
        /// "Delete"ボタンのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // The handler receives this row's Position with Delete; removing the row is up to the
            // handler.
            if (this.ConditionCountChanged != null)
            {
                ConditionCountChangedEventArgs args = new ConditionCountChangedEventArgs(Position, ConditionCountChangedTypes.Delete);
                this.ConditionCountChanged(args);
            }
        }

        /// <summary>
        /// "Key(1)"の変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxFirstKey_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips selection changes raised while InitilaizeControls is still binding and
            // presetting the combos.
            if (!this._initialized)
            {
                return;
            }

            // The index is -1 while the combo is unbound or empty, and then there is no item to
            // cast.
            if (this.comboBoxFirstKey.SelectedIndex < 0)
            {
                return;
            }

            KeyValuePair<SmartPlaylistTarget, string> selectItem = (KeyValuePair<SmartPlaylistTarget, string>)this.comboBoxFirstKey.SelectedItem;

            // Tag is set by SetThirdKeyComboBoxList, which InitilaizeControls calls before
            // _initialized becomes true, so the unboxing cast has a value to read.
            SmartPlaylistTarget lastKey = (SmartPlaylistTarget)this.comboBoxThirdKey.Tag;

            // Changing the target picks the first operator of the new list, for example Included
            // for ARTIST_NAME or Bigger for FILE_SIZE; selecting the same target again keeps the
            // operator.
            if (selectItem.Key != lastKey)
            {
                SetThirdKeyComboBoxList(selectItem.Key);
                this.comboBoxThirdKey.SelectedIndex = 0;
            }

            // The value editor is rebuilt even when the target did not change, which puts its
            // default value back.
            SetSecondKeyControl(selectItem.Key, (SmartPlaylistOperatorType)this.comboBoxThirdKey.SelectedValue);
        }

        /// <summary>
        /// "Key(3)"の変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxThirdKey_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this._initialized)
            {
                return;
            }

            // A cleared or rebinding list can report -1, and the cast below needs a real item.
            if (this.comboBoxThirdKey.SelectedIndex < 0)
            {
                return;
            }

            KeyValuePair<SmartPlaylistOperatorType, string> selectItem = (KeyValuePair<SmartPlaylistOperatorType, string>)this.comboBoxThirdKey.SelectedItem;

            // The current target decides whether the new operator has any effect; only date
            // targets change their editors.
            SmartPlaylistTarget lastKey = (SmartPlaylistTarget)this.comboBoxFirstKey.SelectedValue;

            AutoplaylistThirdKeySubData subData = new AutoplaylistThirdKeySubData(lastKey, selectItem.Key);

            this.SetForthKeyControl(lastKey, selectItem.Key);
        }

        /// <summary>
        /// "comboBoxFirstKey"のフォーカス取得イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxFirstKey_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// "UseCheckbox"のフォーカス取得イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxUseCondition_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Set rule.
        /// </summary>
        /// <param name="rule"></param>
        public void SetRule(SmartPlaylistRuleRecord rule)
        {
            // CheckedChanged fires only if the value actually changes, which is why
            // UpdateUseRuleEnebled is also called explicitly at the end.
            checkBoxUseCondition.Checked = rule.UseCondition;

            // The target must be set before the operator: the selection change rebuilds the
            // operator list for this target and resets the value editor to its defaults.
            this.comboBoxFirstKey.SelectedValue = rule.Target;
            // Selecting the operator runs comboBoxThirdKey_SelectedIndexChanged, and for date
            // range operators that binds comboBoxDate's unit list before DateUnit is assigned
            // below.
            this.comboBoxThirdKey.SelectedValue = rule.Operator;

            // Each branch writes rule.Value into the editor for its target, reversing the
            // conversion done in GetRule.
            switch (rule.Target)
            {
                // string
                case SmartPlaylistTarget.ALBUM_NAME:
                case SmartPlaylistTarget.ARTIST_NAME:
                case SmartPlaylistTarget.GENRE_NAME:
                case SmartPlaylistTarget.PUBLISHER:
                case SmartPlaylistTarget.DESCRIPTION:
                case SmartPlaylistTarget.WRITER_NAME:
                case SmartPlaylistTarget.COMPOSER_NAME:

                    // The text box is reset, with autocomplete reloaded, before the stored text is
                    // written over the cleared value.
                    this.InitializeStringTextBox(rule.Target);
                    this.textBoxSecondKeyString.Text = rule.Value;

                    break;

                // number
                case SmartPlaylistTarget.ALBUM_TRACK:
                case SmartPlaylistTarget.YEAR:
                    // Track and year set the digits-only mode and a default first, and the stored
                    // number then replaces that default.
                    this.InitializeStringTextBox(rule.Target);
                    this.textBoxSecondKeyString.Text = rule.Value;
                    break;

                // number
                case SmartPlaylistTarget.FILE_SIZE:
                case SmartPlaylistTarget.SAMPLE_RATE:
                case SmartPlaylistTarget.BIT_RATE:

                    // Only the length limit is set here; the stored number is assigned as text
                    // without any checks.
                    this.InitializeNumericTextBox(rule.Target);
                    this.textBoxNumberValue.Text = rule.Value;

                    break;

                // ronge
                case SmartPlaylistTarget.DURATION:

                    // int.Parse throws FormatException on text that is not an integer and
                    // ArgumentNullException on a null Value.
                    this.textBoxDuration.IntegerNumber = int.Parse(rule.Value);
                    break;

                // date
                case SmartPlaylistTarget.CREATED:
                case SmartPlaylistTarget.FILE_CREATE_DATE:
                case SmartPlaylistTarget.SYNCHRONIZED:

                    this.InitializeStringTextBox(rule.Target);

                    switch (rule.Operator)
                    {
                        case SmartPlaylistOperatorType.Within:
                        case SmartPlaylistOperatorType.NotWithin:

                            // For range operators, Value holds the count and DateUnit holds the
                            // unit, as GetRule writes them.
                            this.textBoxDate.Text = rule.Value;
                            this.comboBoxDate.SelectedValue = rule.DateUnit;

                            break;

                        default:

                            // An empty Value, or the "-" that GetRule stores for synchronized
                            // equality, is shown as today's date.
                            if (string.IsNullOrEmpty(rule.Value) || rule.Value == "-")
                            {
                                this.textBoxSecondKeyString.Text = DateTime.Now.ToShortDateString();
                            }
                            else
                            {
                                // The stored form is parsed with StringFunctions and shown as a
                                // short date in the current culture, the same text GetRule later
                                // reads with DateTime.TryParse.
                                DateTime date = StringFunctions.ParseDynamicPlaylistConditionDate(rule.Value);
                                this.textBoxSecondKeyString.Text = date.ToShortDateString();
                            }

                            break;
                    }

                    break;

                // list
                case SmartPlaylistTarget.AnalyzedResult:
                    {
                        // Bit i of the flag, counting from the lowest, ticks item i. For example,
                        // a flag of 5 (binary 101) with four items ticks items 0 and 2, and bits
                        // beyond the item count are ignored.
                        int srcAnalyzeFlag = SmartPlaylistFunction.ConvAnalyzeStrToValue(rule.Value);

                        for (int i = 0; i < this.songCategoryCombo.Items.Length; i++)
                        {
                            this.songCategoryCombo.Items[i] = ((srcAnalyzeFlag & 0x0001) == 1);
                            srcAnalyzeFlag >>= 1;
                        }
                    }
                    break;
                // list
                case SmartPlaylistTarget.ENC_TYPE:
                    // Enum.Parse expects the member name that GetRule wrote with ToString, such as
                    // "MP3"; a name it does not recognise throws ArgumentException.
                    this.comboBoxSecondKey.SelectedValue = (SmartPlaylistSelectableValue)Enum.Parse(typeof(SmartPlaylistSelectableValue), rule.Value);
                    break;
                // stars
                case SmartPlaylistTarget.USER_RATING:
                    // The star count is parsed from decimal text; text that is not numeric throws
                    // FormatException.
                    this.starRatingButton.SelectedStars = int.Parse(rule.Value);
                    break;
            }

            // Applies the enabled state even when Checked did not change, so a disabled rule shows
            // greyed-out editors.
            this.UpdateUseRuleEnebled();
        }

        /// <summary>
        /// Get rule.
        /// </summary>
        /// <returns></returns>
        public SmartPlaylistRuleRecord GetRule()
        {
            // Builds a new record on each call and reads only the editor that belongs to the
            // current target, so values left in hidden editors are ignored.
            SmartPlaylistRuleRecord result = new SmartPlaylistRuleRecord();

            // 使用条件
            result.UseCondition = this.checkBoxUseCondition.Checked;

            // キー1
            result.Target = ((SmartPlaylistTarget)this.comboBoxFirstKey.SelectedValue);
            // キー3
            result.Operator = ((SmartPlaylistOperatorType)this.comboBoxThirdKey.SelectedValue);


            // Each target converts its editor's content to the string form that SetRule parses
            // back.
            switch (result.Target)
            {
                // string
                case SmartPlaylistTarget.ALBUM_NAME:
                case SmartPlaylistTarget.ARTIST_NAME:
                case SmartPlaylistTarget.GENRE_NAME:
                case SmartPlaylistTarget.PUBLISHER:
                case SmartPlaylistTarget.DESCRIPTION:
                case SmartPlaylistTarget.WRITER_NAME:
                case SmartPlaylistTarget.COMPOSER_NAME:

                    // Free text is stored exactly as typed, and may be empty.
                    result.Value = this.textBoxSecondKeyString.Text;

                    break;

                // number
                case SmartPlaylistTarget.ALBUM_TRACK:
                case SmartPlaylistTarget.YEAR:

                    // A negative result becomes 0, so for example -3 is stored as "0".
                    int numS = this.textBoxSecondKeyString.ToInteger();
                    if (numS < 0)
                    {
                        numS = 0;
                    }

                    result.Value = numS.ToString();

                    break;

                // number
                case SmartPlaylistTarget.FILE_SIZE:
                case SmartPlaylistTarget.SAMPLE_RATE:
                case SmartPlaylistTarget.BIT_RATE:

                    // A negative result is stored as "0", and other numbers as decimal text.
                    int numN = this.textBoxNumberValue.ToInteger();
                    if (numN < 0)
                    {
                        numN = 0;
                    }

                    result.Value = numN.ToString();

                    break;

                // ronge
                case SmartPlaylistTarget.DURATION:
                    // Duration is stored as its integer value in decimal text, which SetRule reads
                    // back with int.Parse.
                    result.Value = this.textBoxDuration.IntegerNumber.ToString();
                    break;

                // date
                case SmartPlaylistTarget.CREATED:
                case SmartPlaylistTarget.FILE_CREATE_DATE:
                case SmartPlaylistTarget.SYNCHRONIZED:

                    // The operator decides whether this is a count-and-unit range or a single
                    // date.
                    SmartPlaylistOperatorType thirdKeyId = (SmartPlaylistOperatorType)this.comboBoxThirdKey.SelectedValue;

                    switch (thirdKeyId)
                    {
                        case SmartPlaylistOperatorType.Within:
                        case SmartPlaylistOperatorType.NotWithin:

                            // The unboxing cast needs a selected unit; SetForthKeyControl binds
                            // the list and sets it to Day when a range operator is chosen.
                            result.DateUnit = (SmartPlaylistDateUnit)this.comboBoxDate.SelectedValue;

                            // A negative count is stored as "0". Otherwise days and weeks are
                            // capped at 99999 and months at 9999, so for example 120000 days
                            // becomes "99999" and 15000 months becomes "9999".
                            int num = this.textBoxDate.ToInteger();
                            if (num < 0)
                            {
                                result.Value = "0";
                            }
                            else
                            {
                                switch (result.DateUnit)
                                {
                                    case SmartPlaylistDateUnit.Day:
                                        if (num > 99999)
                                        {
                                            num = 99999;
                                        }
                                        break;
                                    case SmartPlaylistDateUnit.Week:
                                        if (num > 99999)
                                        {
                                            num = 99999;
                                        }
                                        break;
                                    case SmartPlaylistDateUnit.Month:
                                        if (num > 9999)
                                        {
                                            num = 9999;
                                        }
                                        break;
                                }


                                // The clamped count goes into Value, and the unit set above goes
                                // into DateUnit.
                                result.Value = num.ToString();
                            }

                            break;

                        default:
                            // Synchronized equality stores "-" in place of a date; SetRule shows
                            // today's date when it reads that value back.
                            if (result.Target == SmartPlaylistTarget.SYNCHRONIZED)
                            {
                                if ((thirdKeyId == SmartPlaylistOperatorType.Equal)
                                    || (thirdKeyId == SmartPlaylistOperatorType.NotEqual))
                                {
                                    result.Value = "-";
                                }
                                else
                                {
                                    DateTime date;

                                    // Text that cannot be parsed, read in the current culture,
                                    // falls back to today before it is formatted for storage.
                                    if (!DateTime.TryParse(this.textBoxSecondKeyString.Text, out date))
                                    {
                                        date = DateTime.Today;
                                    }

                                    result.Value = StringFunctions.FormatDynamicPlaylistConditionDate(date);
                                }
                            }
                            else
                            {
                                DateTime date;

                                // Created and file-creation dates follow the same rule: text that
                                // cannot be parsed becomes today.
                                if (!DateTime.TryParse(this.textBoxSecondKeyString.Text, out date))
                                {
                                    date = DateTime.Today;
                                }

                                result.Value = StringFunctions.FormatDynamicPlaylistConditionDate(date);
                            }

                            // Single-date operators have no unit, so DateUnit is set to None.
                            result.DateUnit = SmartPlaylistDateUnit.None;

                            break;
                    }

                    break;

                // list
                case SmartPlaylistTarget.AnalyzedResult:
                    {
                        // Item i sets bit 1 << i; for example, ticking items 0 and 2 gives 1 | 4 =
                        // 5, which ConvAnalyzeValueToStr then turns into the stored text.
                        int analyzeFlag = 0;
                        int bitFlag = 1;

                        for (int i = 0; i < this.songCategoryCombo.Items.Length; i++)
                        {
                            if ((bool)this.songCategoryCombo.Items[i])
                            {
                                analyzeFlag |= bitFlag;
                            }

                            bitFlag <<= 1;
                        }

                        result.Value = SmartPlaylistFunction.ConvAnalyzeValueToStr(analyzeFlag);
                    }
                    break;
                // list
                case SmartPlaylistTarget.ENC_TYPE:
                    // The enum member name, such as "MP3", is stored; the unboxing cast throws if
                    // nothing is selected.
                    result.Value = ((SmartPlaylistSelectableValue)this.comboBoxSecondKey.SelectedValue).ToString();
                    break;
                // stars
                case SmartPlaylistTarget.USER_RATING:
                    // The number of selected stars is stored as decimal text.
                    result.Value = this.starRatingButton.SelectedStars.ToString();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Initialize string type text box.
        /// </summary>
        /// <param name="ruleKey"></param>
        private void InitializeStringTextBox(SmartPlaylistTarget ruleKey)
        {
            // Configures the shared text box for one target by setting digits-only mode, the
            // length limit, autocomplete and the starting text. Each call overwrites Text, so
            // callers write any stored value afterwards.
            switch (ruleKey)
            {
                // string
                case SmartPlaylistTarget.ALBUM_NAME:
                case SmartPlaylistTarget.ARTIST_NAME:
                case SmartPlaylistTarget.GENRE_NAME:
                case SmartPlaylistTarget.PUBLISHER:
                case SmartPlaylistTarget.DESCRIPTION:
                case SmartPlaylistTarget.WRITER_NAME:
                case SmartPlaylistTarget.COMPOSER_NAME:

                    // Autocomplete is turned off first so that suggestions for one target do not
                    // carry over to another.
                    ResetAutoCompleteMode();
                    this.textBoxSecondKeyString.OnlyNumber = false;
                    this.textBoxSecondKeyString.MaxLength = 255;
                    this.textBoxSecondKeyString.Text = string.Empty;

                    // Every string target except DESCRIPTION asks the owner for suggestions.
                    switch (ruleKey)
                    {
                        case SmartPlaylistTarget.ALBUM_NAME:
                        case SmartPlaylistTarget.ARTIST_NAME:
                        case SmartPlaylistTarget.GENRE_NAME:
                        case SmartPlaylistTarget.PUBLISHER:
                        case SmartPlaylistTarget.WRITER_NAME:
                        case SmartPlaylistTarget.COMPOSER_NAME:
                            this.SetAutoCompleteData(ruleKey);
                            break;

                        default:
                            break;
                    }

                    break;

                // number
                case SmartPlaylistTarget.ALBUM_TRACK:

                    ResetAutoCompleteMode();
                    this.textBoxSecondKeyString.OnlyNumber = true;
                    // Track numbers allow up to 3 digits and start at "1".
                    this.textBoxSecondKeyString.MaxLength = 3;
                    this.textBoxSecondKeyString.Text = "1";
                    break;

                // number
                case SmartPlaylistTarget.YEAR:

                    ResetAutoCompleteMode();
                    this.textBoxSecondKeyString.OnlyNumber = true;
                    this.textBoxSecondKeyString.MaxLength = 4;
                    // Text is cleared and then filled in, so the year always starts as the current
                    // year, limited to 4 digits.
                    this.textBoxSecondKeyString.Text = string.Empty;

                    if (string.IsNullOrEmpty(this.textBoxSecondKeyString.Text))
                    {
                        this.textBoxSecondKeyString.Text = DateTime.Now.Year.ToString();
                    }
                    break;

                // date
                case SmartPlaylistTarget.CREATED:
                case SmartPlaylistTarget.FILE_CREATE_DATE:
                case SmartPlaylistTarget.SYNCHRONIZED:

                    ResetAutoCompleteMode();
                    this.textBoxSecondKeyString.OnlyNumber = false;
                    this.textBoxSecondKeyString.MaxLength = 255;
                    // The range count box is limited to 5 digits here, which matches the 99999 cap
                    // that GetRule applies.
                    this.textBoxDate.MaxLength = 5;
                    // The date is prefilled as today's short date in the current culture, which
                    // DateTime.TryParse in GetRule can read back.
                    this.textBoxSecondKeyString.Text = DateTime.Now.ToShortDateString();

                    break;
            }
        }

        /// <summary>
        /// Initialize numeric type text box.
        /// </summary>
        /// <param name="ruleKey"></param>
        private void InitializeNumericTextBox(SmartPlaylistTarget ruleKey)
        {
            // 設定
            switch (ruleKey)
            {
                // Only the length limit changes: 4 digits for bit rate and 5 for file size and
                // sample rate, so sample rate cannot be typed above 99999. Other targets keep
                // their current limit.
                case SmartPlaylistTarget.BIT_RATE:
                    this.textBoxNumberValue.MaxLength = 4;
                    break;

                case SmartPlaylistTarget.FILE_SIZE:
                case SmartPlaylistTarget.SAMPLE_RATE:
                    this.textBoxNumberValue.MaxLength = 5;
                    break;
            }
        }

        /// <summary>
        /// auto complete data request wrapper.
        /// </summary>
        /// <param name="targetKey"></param>
        /// <returns></returns>
        private List<string> AutoCompleteDataRequestEvent(SmartPlaylistTarget targetKey)
        {
            // Returns null when no handler is attached or when the handler leaves the list unset.
            // The event runs synchronously, so the list is ready once the call returns.
            List<string> result = null;

            if (this.AutoCompleteDataRequested != null)
            {
                SmartPlaylistAutoCompleteDataRequestEventArgs args = new SmartPlaylistAutoCompleteDataRequestEventArgs(targetKey);
                this.AutoCompleteDataRequested(this, args);

                result = args.AutoCompleteDataList;
            }

            return result;
        }

        /// <summary>
        /// Set autocomplete data.
        /// </summary>
        /// <param name="targetKey"></param>
        private void SetAutoCompleteData(SmartPlaylistTarget targetKey)
        {
            // The owner is asked again on every call, so suggestions reflect its data at that
            // moment.
            List<string> dataList = AutoCompleteDataRequestEvent(targetKey);

            if (dataList != null)
            {
                AutoCompleteStringCollection source = new AutoCompleteStringCollection();
                source.AddRange(dataList.ToArray());
                // The list is copied into a new collection and offered as suggest-and-append
                // completions from a custom source.
                this.textBoxSecondKeyString.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                this.textBoxSecondKeyString.AutoCompleteSource = AutoCompleteSource.CustomSource;
                this.textBoxSecondKeyString.AutoCompleteCustomSource = source;
            }
            else
            {
                // With no data, autocomplete is switched off instead of keeping an older list.
                this.ResetAutoCompleteMode();
            }
        }

        private void ResetAutoCompleteMode()
        {
            // Nothing is changed when autocomplete is already off.
            if (this.textBoxSecondKeyString.AutoCompleteMode != AutoCompleteMode.None)
            {
                this.textBoxSecondKeyString.AutoCompleteMode = AutoCompleteMode.None;
                this.textBoxSecondKeyString.AutoCompleteCustomSource = null;
            }
        }

        /// <summary>
        /// Initialize auto complete.
        /// </summary>
        public void InitlializeAutoComplete()
        {
            // Loads artist suggestions into the text box. It is public so the owner can call it
            // after attaching its AutoCompleteDataRequested handler, since no handler can be
            // attached while the constructor runs.
            SetAutoCompleteData(SmartPlaylistTarget.ARTIST_NAME);
        }

        /// <summary>
        /// Paints one comboBoxSecondKey item with an optional icon on the left and the text to its
        /// right; it is only called when the combo's DrawMode is owner-draw.
        /// </summary>
        private void comboBoxSecondKey_DrawItem(object sender, DrawItemEventArgs e)
        {
            // An index of -1 means there is no item to paint, for example for the empty edit area.
            if (e.Index < 0)
            {
                return;
            }

            // Draw base selected edge.
            e.DrawBackground();

            // Bound setting.
            int iconSize = this.comboBoxSecondKey.ItemHeight - 2;
            // Text starts after the icon plus a 4-pixel gap; for example, an ItemHeight of 16
            // gives an iconSize of 14, so the text begins at X + 18.
            Rectangle blockTextBounds = new Rectangle(
                e.Bounds.X + iconSize + 4,
                e.Bounds.Y,
                e.Bounds.Width,
                e.Bounds.Height);

            // Font color
            Brush textBrush = null;
            // Text is grey when the item is disabled, white when it is selected on the highlight
            // background, and the control's ForeColor otherwise.
            if ((e.State & DrawItemState.Disabled) == DrawItemState.Disabled)
            {
                textBrush = new SolidBrush(SystemColors.GrayText);
            }
            else if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                textBrush = new SolidBrush(Color.White);
            }
            else
            {
                textBrush = new SolidBrush(this.ForeColor);
            }

            // acquisition of item.
            KeyValuePair<SmartPlaylistSelectableValue, string> valueItem = (KeyValuePair<SmartPlaylistSelectableValue, string>)this.comboBoxSecondKey.Items[e.Index];

            // ImageList Blocking
            Image icon = null;
            // An item gets no icon when there is no image list or the list has fewer entries than
            // the item's index.
            if (this._imageList != null && this._imageList.Items.Count > e.Index)
            {
                icon = this._imageList.Items[e.Index].IconImage;
            }

            // block text.
            StringFormat sf = new StringFormat();
            // Text is left-aligned and vertically centred within the item bounds.
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            e.Graphics.DrawString(valueItem.Value, this.Font, textBrush, blockTextBounds, sf);

            // draw icon.
            if (icon != null)
            {
                Rectangle imageIconRechtAngle = Rectangle.Empty;

                // Icons that are not square are scaled so their longer side matches iconSize.
                if (icon.Width != icon.Height)
                {
                    int haveIconSize = iconSize / 2;

                    if (icon.Width > icon.Height)
                    {
                        // For example, with iconSize 14, a 28x14 icon gives scaleX 0.5 and scaledY
                        // 7, so it is drawn at Y + 1 + 7 - 3 = Y + 5 in a 13x6 rectangle.
                        float scaleX = (float)iconSize / icon.Width;
                        int scaledY = (int)(icon.Height * scaleX);

                        imageIconRechtAngle = new Rectangle(
                            e.Bounds.X + 2,
                            e.Bounds.Y + 1 + haveIconSize - scaledY / 2,
                            iconSize - 1,
                            scaledY - 1);
                    }
                    else
                    {
                        // Taller icons are scaled so their height equals iconSize, and the width
                        // follows in proportion.
                        float scaleY = (float)iconSize / icon.Height;
                        int scaledX = (int)(icon.Width * scaleY);

                        imageIconRechtAngle = new Rectangle(
                            e.Bounds.X + 2 + scaledX + 1 - scaledX / 2,
                            iconSize,
                            scaledX - 1,
                            iconSize - 1);
                    }
                }
                else // Same size
                {
                    // Square icons fill an (iconSize - 1) square placed 2 pixels in from the left
                    // and 1 pixel down from the top.
                    imageIconRechtAngle = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 1, iconSize - 1, iconSize - 1);
                }

                e.Graphics.DrawImage(icon, imageIconRechtAngle);
            }

            // free
            textBrush.Dispose();

            // draw border line.
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Get encode format name.
        /// </summary>
        /// <param name="encType"></param>
        /// <returns></returns>
        public static string GetEncodeFormatName(SmartPlaylistSelectableValue encType)
        {
            string encodeFormatName = null;

            // Maps the five encoding values to localized labels; any other value returns null.
            switch (encType)
            {
                case SmartPlaylistSelectableValue.MP3:
                    encodeFormatName = Resources.String_SmartPlaylistRule2_MP3;
                    break;
                case SmartPlaylistSelectableValue.WMA:
                    encodeFormatName = Resources.String_SmartPlaylistRule2_WMA;
                    break;
                case SmartPlaylistSelectableValue.WAV:
                    encodeFormatName = Resources.String_SmartPlaylistRule2_WAV;
                    break;
                case SmartPlaylistSelectableValue.M4A:
                    encodeFormatName = Resources.String_SmartPlaylistRule2_M4A;
                    break;
                case SmartPlaylistSelectableValue.FLAC:
                    encodeFormatName = Resources.String_SmartPlaylistRule2_FLAC;
                    break;
            }

            return encodeFormatName;
        }

        /// <summary>
        /// Use Check.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxUseCondition_CheckedChanged(object sender, EventArgs e)
        {
            // Runs for every change of the checkbox, including the ones made by InitilaizeControls
            // and SetRule.
            this.UpdateUseRuleEnebled();
        }

        /// <summary>
        /// Update use rule enable.
        /// </summary>
        private void UpdateUseRuleEnebled()
        {
            // Enables or disables every direct child except the checkbox and the two buttons,
            // comparing them by Name, so a disabled rule can still be switched back on, added
            // after or deleted.
            foreach (Control control in this.Controls)
            {
                if (control.Name != this.checkBoxUseCondition.Name && control.Name != this.buttonAdd.Name && control.Name != this.buttonDelete.Name)
                {
                    control.Enabled = this.checkBoxUseCondition.Checked;
                }
            }
        }

        /// <summary>
        /// Get Sound Navigator Category.
        /// </summary>
        /// <param name="categoryType"></param>
        /// <returns></returns>
        public static string GetSoundNavigatorCategory(SmartPlaylistSelectableValue categoryType)
        {
            string category = null;

            // Four category values map to localized labels, and any other value falls back to its
            // enum member name, so the result is never null.
            switch (categoryType)
            {
                case SmartPlaylistSelectableValue.SOLBETOR_Soft:
                    category = Resources.String_SmartPlaylistRule2_Soft;
                    break;
                case SmartPlaylistSelectableValue.SOLBETOR_Standard:
                    category = Resources.String_SmartPlaylistRule2_Standard;
                    break;
                case SmartPlaylistSelectableValue.SOLBETOR_Urban:
                    category = Resources.String_SmartPlaylistRule2_Urban;
                    break;
                case SmartPlaylistSelectableValue.SOLBETOR_Powerful:
                    category = Resources.String_SmartPlaylistRule2_Powerful;
                    break;

                default:
                    category = categoryType.ToString();
                    break;
            }

            return category;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, and the base call disposes
            // the child controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls, applies localized layout from the resources, wires event
        /// handlers and adds the controls to Controls. The DrawItem handler is wired separately in
        /// InitilaizeControls. The order of the Controls.Add calls is the order in which
        /// UpdateUseRuleEnebled walks the children.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelRuleGroup));
            this.comboBoxFirstKey = new ComboBox();
            this.comboBoxThirdKey = new ComboBox();
            this.buttonAdd = new Button();
            this.buttonDelete = new Button();
            this.labelUnit = new Label();
            this.comboBoxSecondKey = new ComboBox();
            this.textBoxDate = new IxdavoNumericTextBox();
            this.comboBoxDate = new ComboBox();
            this.starRatingButton = new IxdavoStarRatingButton();
            this.textBoxDuration = new IxdavoDurationTextBox();
            this.textBoxNumberValue = new IxdavoNumericTextBox();
            this.textBoxSecondKeyString = new IxdavoSmartPlaylistTextBox();
            this.checkBoxUseCondition = new IxdavoFocusCheckBox();
            this.songCategoryCombo = new SongCategoryComboBox();
            this.SuspendLayout();
            //
            // comboBoxFirstKey
            //
            this.comboBoxFirstKey.AccessibleDescription = null;
            this.comboBoxFirstKey.AccessibleName = null;
            resources.ApplyResources(this.comboBoxFirstKey, "comboBoxFirstKey");
            this.comboBoxFirstKey.BackgroundImage = null;
            this.comboBoxFirstKey.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxFirstKey.Font = null;
            this.comboBoxFirstKey.FormattingEnabled = true;
            this.comboBoxFirstKey.Name = "comboBoxFirstKey";
            this.comboBoxFirstKey.SelectedIndexChanged += new EventHandler(this.comboBoxFirstKey_SelectedIndexChanged);
            this.comboBoxFirstKey.Enter += new EventHandler(this.comboBoxFirstKey_Enter);
            //
            // comboBoxThirdKey
            //
            this.comboBoxThirdKey.AccessibleDescription = null;
            this.comboBoxThirdKey.AccessibleName = null;
            resources.ApplyResources(this.comboBoxThirdKey, "comboBoxThirdKey");
            this.comboBoxThirdKey.BackgroundImage = null;
            this.comboBoxThirdKey.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxThirdKey.Font = null;
            this.comboBoxThirdKey.FormattingEnabled = true;
            this.comboBoxThirdKey.Name = "comboBoxThirdKey";
            this.comboBoxThirdKey.SelectedIndexChanged += new EventHandler(this.comboBoxThirdKey_SelectedIndexChanged);
            //
            // buttonAdd
            //
            this.buttonAdd.AccessibleDescription = null;
            this.buttonAdd.AccessibleName = null;
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.BackgroundImage = null;
            this.buttonAdd.Font = null;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            //
            // buttonDelete
            //
            this.buttonDelete.AccessibleDescription = null;
            this.buttonDelete.AccessibleName = null;
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.BackgroundImage = null;
            this.buttonDelete.Font = null;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
            //
            // labelUnit
            //
            this.labelUnit.AccessibleDescription = null;
            this.labelUnit.AccessibleName = null;
            resources.ApplyResources(this.labelUnit, "labelUnit");
            this.labelUnit.Font = null;
            this.labelUnit.Name = "labelUnit";
            //
            // comboBoxSecondKey
            //
            this.comboBoxSecondKey.AccessibleDescription = null;
            this.comboBoxSecondKey.AccessibleName = null;
            resources.ApplyResources(this.comboBoxSecondKey, "comboBoxSecondKey");
            this.comboBoxSecondKey.BackgroundImage = null;
            this.comboBoxSecondKey.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSecondKey.Font = null;
            this.comboBoxSecondKey.FormattingEnabled = true;
            this.comboBoxSecondKey.Name = "comboBoxSecondKey";
            //
            // textBoxDate
            //
            this.textBoxDate.AccessibleDescription = null;
            this.textBoxDate.AccessibleName = null;
            resources.ApplyResources(this.textBoxDate, "textBoxDate");
            this.textBoxDate.BackgroundImage = null;
            this.textBoxDate.Font = null;
            this.textBoxDate.MaxValue = int.MaxValue;
            this.textBoxDate.MinValue = 0;
            this.textBoxDate.Name = "textBoxDate";
            //
            // comboBoxDate
            //
            this.comboBoxDate.AccessibleDescription = null;
            this.comboBoxDate.AccessibleName = null;
            resources.ApplyResources(this.comboBoxDate, "comboBoxDate");
            this.comboBoxDate.BackgroundImage = null;
            this.comboBoxDate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxDate.Font = null;
            this.comboBoxDate.FormattingEnabled = true;
            this.comboBoxDate.Name = "comboBoxDate";
            //
            // starRatingButton
            //
            this.starRatingButton.AccessibleDescription = null;
            this.starRatingButton.AccessibleName = null;
            resources.ApplyResources(this.starRatingButton, "starRatingButton");
            this.starRatingButton.BackgroundImage = null;
            this.starRatingButton.DrawClearButton = true;
            this.starRatingButton.Font = null;
            this.starRatingButton.Name = "starRatingButton";
            this.starRatingButton.NumberOfStars = 5;
            this.starRatingButton.SelectedStars = 0;
            this.starRatingButton.TabStop = false;
            //
            // textBoxDuration
            //
            this.textBoxDuration.AccessibleDescription = null;
            this.textBoxDuration.AccessibleName = null;
            resources.ApplyResources(this.textBoxDuration, "textBoxDuration");
            this.textBoxDuration.BackgroundImage = null;
            this.textBoxDuration.Font = null;
            this.textBoxDuration.IntegerNumber = 0;
            this.textBoxDuration.Name = "textBoxDuration";
            //
            // textBoxNumberValue
            //
            this.textBoxNumberValue.AccessibleDescription = null;
            this.textBoxNumberValue.AccessibleName = null;
            resources.ApplyResources(this.textBoxNumberValue, "textBoxNumberValue");
            this.textBoxNumberValue.BackgroundImage = null;
            this.textBoxNumberValue.Font = null;
            this.textBoxNumberValue.MaxValue = int.MaxValue;
            this.textBoxNumberValue.MinValue = 0;
            this.textBoxNumberValue.Name = "textBoxNumberValue";
            //
            // textBoxSecondKeyString
            //
            this.textBoxSecondKeyString.AccessibleDescription = null;
            this.textBoxSecondKeyString.AccessibleName = null;
            resources.ApplyResources(this.textBoxSecondKeyString, "textBoxSecondKeyString");
            this.textBoxSecondKeyString.BackgroundImage = null;
            this.textBoxSecondKeyString.Font = null;
            this.textBoxSecondKeyString.MaxValue = int.MaxValue;
            this.textBoxSecondKeyString.MinValue = 0;
            this.textBoxSecondKeyString.Name = "textBoxSecondKeyString";
            this.textBoxSecondKeyString.OnlyNumber = false;
            //
            // checkBoxUseCondition
            //
            this.checkBoxUseCondition.AccessibleDescription = null;
            this.checkBoxUseCondition.AccessibleName = null;
            resources.ApplyResources(this.checkBoxUseCondition, "checkBoxUseCondition");
            this.checkBoxUseCondition.BackgroundImage = null;
            this.checkBoxUseCondition.Font = null;
            this.checkBoxUseCondition.Name = "checkBoxUseCondition";
            this.checkBoxUseCondition.UseVisualStyleBackColor = true;
            this.checkBoxUseCondition.Enter += new EventHandler(this.checkBoxUseCondition_Enter);
            this.checkBoxUseCondition.CheckedChanged += new EventHandler(this.checkBoxUseCondition_CheckedChanged);
            //
            // songCategoryCombo
            //
            this.songCategoryCombo.AccessibleDescription = null;
            this.songCategoryCombo.AccessibleName = null;
            resources.ApplyResources(this.songCategoryCombo, "songCategoryCombo");
            this.songCategoryCombo.BackgroundImage = null;
            this.songCategoryCombo.Font = null;
            this.songCategoryCombo.FormattingEnabled = true;
            this.songCategoryCombo.MinimumSize = new Size(1, 0);
            this.songCategoryCombo.Name = "songCategoryCombo";
            //
            // PanelRuleGroup
            //
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            this.AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.songCategoryCombo);
            this.Controls.Add(this.starRatingButton);
            this.Controls.Add(this.comboBoxDate);
            this.Controls.Add(this.textBoxDate);
            this.Controls.Add(this.textBoxDuration);
            this.Controls.Add(this.comboBoxSecondKey);
            this.Controls.Add(this.labelUnit);
            this.Controls.Add(this.textBoxNumberValue);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.comboBoxThirdKey);
            this.Controls.Add(this.textBoxSecondKeyString);
            this.Controls.Add(this.comboBoxFirstKey);
            this.Controls.Add(this.checkBoxUseCondition);
            this.Font = null;
            this.MinimumSize = new Size(692, 26);
            this.Name = "PanelRuleGroup";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
