// Stand-in for the NetSpell spell checker: checks the words of a text against its default dictionary (the
// program gives none of its own): the en_US Hunspell dictionary of Debian's hunspell-en-us package, read
// by WeCantSpell.Hunspell. Only the members this program calls.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace NetSpell.SpellChecker.Dictionary
{
    /// <summary>
    /// A word list of the checker's own. The program names its namespace and gives none.
    /// </summary>
    public class WordDictionary
    {
    }
}

namespace NetSpell.SpellChecker
{
    public class SpellingEventArgs : EventArgs
    {
        public SpellingEventArgs(string word, int wordIndex)
        {
            Word = word;
            WordIndex = wordIndex;
        }

        public string Word { get; private set; }

        /// <summary>The position of the word among the words of the text, from 0.</summary>
        public int WordIndex { get; private set; }
    }

    public class ReplaceWordEventArgs : SpellingEventArgs
    {
        public ReplaceWordEventArgs(string word, int wordIndex, string replacementWord)
            : base(word, wordIndex)
        {
            ReplacementWord = replacementWord;
        }

        public string ReplacementWord { get; private set; }
    }

    public class Spelling
    {
        public delegate void DeletedWordEventHandler(object sender, SpellingEventArgs e);

        public delegate void ReplacedWordEventHandler(object sender, ReplaceWordEventArgs e);

        public event DeletedWordEventHandler DeletedWord;

        public event ReplacedWordEventHandler ReplacedWord;

        private SuggestionForm suggestionForm;

        public Spelling()
        {
            Text = "";
            ShowDialog = true;
        }

        /// <summary>The text to check.</summary>
        public string Text { get; set; }

        /// <summary>When true, SpellCheck asks the user about each misspelled word.</summary>
        public bool ShowDialog { get; set; }

        private const string DefaultDictionaryPath = "/usr/share/hunspell/en_US.dic";

        private static WeCantSpell.Hunspell.WordList defaultDictionary;

        private static bool IsCorrect(string word)
        {
            if (defaultDictionary == null)
                defaultDictionary = WeCantSpell.Hunspell.WordList.CreateFromFiles(DefaultDictionaryPath);
            return defaultDictionary.Check(word);
        }

        /// <summary>The form that asks the user about a misspelled word.</summary>
        public SuggestionForm SuggestionForm
        {
            get
            {
                if (suggestionForm == null || suggestionForm.IsDisposed)
                    suggestionForm = new SuggestionForm();
                return suggestionForm;
            }
        }

        /// <summary>
        /// Checks Text and returns true when it holds a misspelled word. With ShowDialog the user
        /// replaces, deletes or ignores each one, and ReplacedWord / DeletedWord report the change.
        /// </summary>
        public bool SpellCheck()
        {
            if (string.IsNullOrEmpty(Text))
                return false;
            bool found = false;
            MatchCollection matches = Regex.Matches(Text, @"[\p{L}']+");
            for (int i = 0; i < matches.Count; i++)
            {
                string word = matches[i].Value.Trim('\'');
                if (word.Length == 0 || IsCorrect(word))
                    continue;
                found = true;
                if (!ShowDialog)
                    return true;
                string replacement;
                DialogResult answer = SuggestionForm.Ask(word, out replacement);
                if (answer == DialogResult.Cancel)
                    break;
                if (answer == DialogResult.No && DeletedWord != null)
                    DeletedWord(this, new SpellingEventArgs(word, i));
                else if (answer == DialogResult.Yes && replacement != word && ReplacedWord != null)
                    ReplacedWord(this, new ReplaceWordEventArgs(word, i, replacement));
            }
            return found;
        }
    }

    /// <summary>
    /// Shows a misspelled word in an editable box with the buttons 替换 (Replace), 删除 (Delete),
    /// 忽略 (Ignore) and 取消 (Cancel).
    /// </summary>
    public class SuggestionForm : Form
    {
        private readonly TextBox wordBox;

        public SuggestionForm()
        {
            Text = "拼写检查";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(340, 80);
            wordBox = new TextBox();
            wordBox.SetBounds(10, 12, 320, 20);
            Controls.Add(wordBox);
            AddButton("替换", DialogResult.Yes, 10);
            AddButton("删除", DialogResult.No, 92);
            AddButton("忽略", DialogResult.Ignore, 174);
            CancelButton = AddButton("取消", DialogResult.Cancel, 256);
        }

        internal DialogResult Ask(string word, out string replacement)
        {
            wordBox.Text = word;
            wordBox.SelectAll();
            DialogResult result = ShowDialog();
            replacement = wordBox.Text;
            return result;
        }

        private Button AddButton(string text, DialogResult result, int left)
        {
            Button button = new Button();
            button.Text = text;
            button.DialogResult = result;
            button.SetBounds(left, 44, 74, 24);
            Controls.Add(button);
            return button;
        }
    }
}
