// Stand-in for I2 Localization (I2.Loc): not the package; a language source is a table of terms read from CSV text.
using System;
using System.Collections.Generic;
using System.Text;

namespace I2.Loc
{
    /// <summary>One term of a source: its key and one text per language, in the source's language order.</summary>
    public class TermData
    {
        public string Term;
        public eTermType TermType;
        public string[] Languages;
    }

    /// <summary>
    /// The terms and language names. CSV layout: a header row "Key,&lt;language&gt;,&lt;language&gt;..."
    /// (an optional column named "Type" holds an eTermType name), then one row per term. Fields may be
    /// quoted ("..." with "" for a quote) and then hold commas and line breaks.
    /// </summary>
    public class LanguageSource
    {
        public readonly List<string> mLanguages = new List<string>();
        public readonly List<TermData> mTerms = new List<TermData>();
        readonly Dictionary<string, TermData> termIndex = new Dictionary<string, TermData>(StringComparer.Ordinal);

        public TermData GetTermData(string term)
        {
            TermData data;
            return term != null && termIndex.TryGetValue(term, out data) ? data : null;
        }

        /// <summary>
        /// Index of a language by exact name; with allowDiscardingRegion, also by the name without its
        /// " (Region)" part on either side ("English" finds "English (United States)"). -1 if none.
        /// </summary>
        public int GetLanguageIndex(string language, bool allowDiscardingRegion)
        {
            if (string.IsNullOrEmpty(language)) return -1;
            int index = mLanguages.IndexOf(language);
            if (index >= 0 || !allowDiscardingRegion) return index;
            string bare = WithoutRegion(language);
            return mLanguages.FindIndex(l => WithoutRegion(l) == bare);
        }

        static string WithoutRegion(string language)
        {
            int paren = language.IndexOf('(');
            return (paren >= 0 ? language.Substring(0, paren) : language).Trim();
        }

        /// <summary>
        /// Replace drops every term and language first; Merge overwrites the texts of existing terms
        /// and adds new ones; AddNewTerms only adds terms not yet present; None changes nothing.
        /// Languages named in the header that the source lacks are added at the end.
        /// </summary>
        public void Import_CSV(string csv, eSpreadsheetUpdateMode updateMode)
        {
            if (updateMode == eSpreadsheetUpdateMode.None) return;
            List<List<string>> rows = ReadCSV(csv ?? string.Empty);
            if (updateMode == eSpreadsheetUpdateMode.Replace)
            {
                mLanguages.Clear();
                mTerms.Clear();
                termIndex.Clear();
            }
            if (rows.Count == 0) return;

            List<string> header = rows[0];
            int typeColumn = -1;
            var languageOfColumn = new int[header.Count];
            for (int c = 1; c < header.Count; c++)
            {
                string name = header[c].Trim();
                languageOfColumn[c] = -1;
                if (name == "Type") { typeColumn = c; continue; }
                if (name.Length == 0) continue;
                int index = mLanguages.IndexOf(name);
                if (index < 0) { index = mLanguages.Count; mLanguages.Add(name); }
                languageOfColumn[c] = index;
            }
            foreach (TermData term in mTerms)
                Widen(term);

            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                string key = row[0].Trim();
                if (key.Length == 0) continue;
                TermData term = GetTermData(key);
                if (term != null && updateMode == eSpreadsheetUpdateMode.AddNewTerms) continue;
                if (term == null)
                {
                    term = new TermData { Term = key, TermType = eTermType.Text, Languages = new string[0] };
                    Widen(term);
                    mTerms.Add(term);
                    termIndex[key] = term;
                }
                eTermType type;
                if (typeColumn >= 0 && typeColumn < row.Count && Enum.TryParse(row[typeColumn].Trim(), true, out type))
                    term.TermType = type;
                for (int c = 1; c < header.Count && c < row.Count; c++)
                    if (languageOfColumn[c] >= 0)
                        term.Languages[languageOfColumn[c]] = row[c];
            }
        }

        // Missing texts are empty strings, never null.
        void Widen(TermData term)
        {
            int old = term.Languages.Length;
            if (old >= mLanguages.Count) return;
            Array.Resize(ref term.Languages, mLanguages.Count);
            for (int i = old; i < term.Languages.Length; i++) term.Languages[i] = string.Empty;
        }

        /// <summary>
        /// Splits CSV text into rows of fields. A field that starts with a quote runs to the closing
        /// quote ("" inside is one quote) and may hold commas and line breaks. Rows end at \n, \r\n or
        /// \r; rows whose fields are all empty are dropped. A leading byte-order mark is skipped.
        /// </summary>
        public static List<List<string>> ReadCSV(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, fieldQuoted = false;
            int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
            for (; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (ch == '"' && field.Length == 0 && !fieldQuoted) quoted = fieldQuoted = true;
                else if (ch == ',') { row.Add(field.ToString()); field.Clear(); fieldQuoted = false; }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear(); fieldQuoted = false;
                    AddRow(rows, row);
                    row = new List<string>();
                }
                else field.Append(ch);
            }
            if (field.Length > 0 || row.Count > 0 || fieldQuoted)
            {
                row.Add(field.ToString());
                AddRow(rows, row);
            }
            return rows;
        }

        static void AddRow(List<List<string>> rows, List<string> row)
        {
            if (row.Exists(f => f.Length > 0)) rows.Add(row);
        }
    }
}
