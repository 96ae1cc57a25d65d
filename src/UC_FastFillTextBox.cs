using System;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.Services;


namespace FTM.Shared.Controls {
  [ToolboxItem(false)]
  public class FastFillTextBox: TextBoxEx {
    bool _readyForFill;

    int _fillBeginPos;
    string _fillBegin;

    FastFillMode _fillMode;
    bool _hasSpace;

    Keys _keyData;

    bool _charValid;
    bool _eventRefired;
    bool _suggestionDisplayed;

    FastFillInfo _info;
    FastFillInfo _raisedInfo;
    IContainer components = null;

    public event EventHandler<EventArgs<FastFillInfo>> ReadyForFastFill;
    
    [Category("Misc")]
    public FastFillMode FastFillMode {
      get { return _fillMode; }
      set {
        _fillMode = value;
        RecalcReadyForFill();
      }
    }

    [Category("Misc")]
    [DefaultValue("0")]
    public Int32 FastFillLetterMinimum {
      get { return _fillLetterMinimum; }
      set {
        _fillLetterMinimum = value;
      }
    }
    int _fillLetterMinimum = 4;

    public FastFillTextBox() {
      InitializeComponent();
      Init();
    }

    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e) {
      if (e.KeyCode == Keys.Return) {
        // A Return counts as accepting a suggestion only when the caret sits strictly inside the
        // text and a fill info is pending.
        if (SelectionStart > 0 && SelectionStart < Text.Length && _info != null) {
          _suggestionDisplayed = true;
          
        } else {
          _suggestionDisplayed = false;
        }
      } else {
        _suggestionDisplayed = false;
      }

      base.OnPreviewKeyDown(e);
    }

    private void FastFillTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
    }

    public FastFillTextBox(IContainer container) {
	    ///
	    /// Required for Windows.Forms Class Composition Designer support
	    ///
        container.Add(this);

	    InitializeComponent();
        Init();
    }

    void Init() {
      LeaveOnEnter = false;
    }

    public void ResetText(String text) {
      if (text != null && text.Length > 0) {
        this.Text = text;
      } else {
        this.Text = String.Empty;
      }
      RecalcReadyForFill();
    }

    /// <summary>
    /// A selected tail is ignored, so only typed text decides readiness. With Text "John Smithson"
    /// and "son" selected, checkText is "John Smith".
    /// </summary>
    String RecalcReadyForFill() {
      _readyForFill = false;
      _hasSpace = false;
      String checkText = Text;
      if (SelectedText != null && SelectedText.Length > 0 && checkText.LastIndexOf(SelectedText) == checkText.Length - SelectedText.Length) {
        checkText = checkText.Substring(0, checkText.LastIndexOf(SelectedText));
      }

      if (checkText.Length > 0) {
        // This needs more than the minimum: with the default of 4, five characters qualify. No
        // fill start is recorded in this branch.
        if (_fillMode == FastFillMode.NumberOfLetters && (checkText.Length > _fillLetterMinimum)) {
          _readyForFill = true;
          _hasSpace = true;
        }

        // A space at index 0 does not count. Filling starts after the last space in the whole
        // Text.
        if (!_readyForFill && checkText.IndexOf(" ") > 0) {
          _readyForFill = true;
          _hasSpace = true;

          _fillBeginPos = Text.LastIndexOf(' ') + 1;
          _fillBegin = Text.Substring(_fillBeginPos);
        }
      }
      // When not ready, old completions are dropped so they cannot show for the current text.
      if (!_readyForFill && AutoCompleteCustomSource != null) {
        AutoCompleteCustomSource.Clear();
      }
      return checkText;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Cleared so that only a character from this keystroke raises the event on key up. Preview
      // key down has already seen the pending info of the last keystroke.
      _info = null;
      if (e.KeyCode == Keys.Return)
      {
        if (_suggestionDisplayed)
        {
          SelectionLength = 0;
          SelectionStart = Text.Length;
          e.Handled = true;
          return;
        }
        base.OnKeyDown(e);
      }
      else if (e.KeyCode == Keys.Escape)
      {

        if (this.SelectionLength > 0)
        {
          // Escape with a selection cuts the text at the selection start, removing the selection
          // and everything after it.
          Text = Text.Substring(0, SelectionStart);

          SelectionLength = 0;
          SelectionStart = Text.Length;

          e.Handled = true;
        }
        else
          base.OnKeyDown(e);

      }
      else
      {


        // OnKeyPress sets this again for accepted characters, so a key that produces none leaves
        // it false.
        if (!_eventRefired)
        {
          _charValid = false;
        }

        _keyData = e.KeyData;
        base.OnKeyDown(e);
      }
    }

    protected override void OnKeyPress(KeyPressEventArgs e) {
      if (!_eventRefired && ReadyForFastFill != null) {
        // Only letters, digits, space, hyphen, apostrophe and period change the fill state; other
        // characters leave it untouched.
        if (Char.IsLetterOrDigit(e.KeyChar) || e.KeyChar == ' ' || e.KeyChar == '-' || e.KeyChar == '\'' || e.KeyChar=='.') {
          _charValid = true;

          // A space starts a new word: the prefix restarts, and the next accepted character makes
          // the box ready.
          if (e.KeyChar == ' ') {
            _hasSpace = true;
            _readyForFill = false;
            _fillBegin = String.Empty;
          } else {
            if (_hasSpace && !_readyForFill) {
              _readyForFill = true;
            }
          }

          if (_readyForFill) {
            // Text does not yet hold the pressed character, so it is appended after dropping a
            // selected tail, which the character replaces. "Ann Sm" plus 'i' gives "Ann Smi", with
            // the fill starting at 4.
            String checkText = Text;
            if (SelectedText != null && SelectedText.Length > 0 && checkText.LastIndexOf(SelectedText) == checkText.Length - SelectedText.Length) {
              checkText = checkText.Substring(0, checkText.LastIndexOf(SelectedText));
            }
            checkText += e.KeyChar.ToString();
            
            _fillBeginPos = checkText.LastIndexOf(' ') + 1;
            String fillBegin = _fillBegin + e.KeyChar.ToString();

            if (fillBegin != null && fillBegin != String.Empty && fillBegin != _fillBegin) {
              _fillBegin = fillBegin;

              _info = new FastFillInfo(_fillBeginPos, _fillBegin, checkText);
            } // else the same
          } // else nothing
        } // else do nothing
      }

      base.OnKeyPress(e);
    }

    protected override void OnKeyUp(KeyEventArgs e) {
      if (_eventRefired) {
        _eventRefired = false;
      } else {
        // The event is raised once per accepted character, on the first key up after it; _info stays
        // pending until the next key down, so a Return can accept the suggestion. Base OnKeyUp is
        // skipped in that case.
        if (_info != null && _info != _raisedInfo && ReadyForFastFill != null) {
          _raisedInfo = _info;
          ReadyForFastFill(this, new EventArgs<FastFillInfo>(_info));
        } else {
          base.OnKeyUp(e);

          // Keys that produce no accepted character, such as deletions, can still change the text,
          // so readiness is recomputed.
          if (_readyForFill && !_charValid && e.KeyCode!=Keys.Return) {
            RecalcReadyForFill();
          }
        }
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
  }

  public class FastFillInfo {
    public String Text;
    public Int32 FillStartPos;
    public String FillPart;

    FastFillInfo() { }
    
    public FastFillInfo(Int32 fillStartPos, String fillPart, String text) {
      FillPart = fillPart;
      FillStartPos = fillStartPos;
      Text = text;
    }

    /// <summary>
    /// This replaces the word being typed. For Text "Ann Smi", FillStartPos 4 and suggestion
    /// "Smith", the result is "Ann Smith".
    /// </summary>
    public String CreateFillSuggestion(String suggestion) {
      return Text.Substring(0, FillStartPos) + suggestion;
    }
  }
}
