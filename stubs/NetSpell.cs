// Stand-in for the NetSpell spell checker: checks the words of a text against a word list and finds
// no errors while no word list is given (the program gives none). Only the members this program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetSpell.SpellChecker.Dictionary;

namespace NetSpell.SpellChecker.Dictionary
{
    /// <summary>
    /// A list of correctly spelled words (compared without regard to case).
    /// </summary>
    public class WordDictionary
    {
        private readonly HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void Add(string word)
        {
            words.Add(word);
        }

        public bool Contains(string word)
        {
            return words.Contains(word);
        }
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

        /// <summary>The word list; while it is null every word counts as correct.</summary>
        public WordDictionary Dictionary { get; set; }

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
            if (Dictionary == null || string.IsNullOrEmpty(Text))
                return false;
            bool found = false;
            MatchCollection matches = Regex.Matches(Text, @"[\p{L}']+");
            for (int i = 0; i < matches.Count; i++)
            {
                string word = matches[i].Value.Trim('\'');
                if (word.Length == 0 || Dictionary.Contains(word))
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
