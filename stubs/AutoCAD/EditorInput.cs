// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput), written from AcMrUi's
// callers: the command line of a drawing, read from Editor.Input and written to Editor.Output.
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// Only three of AutoCAD's prompt statuses are defined here, with AutoCAD's values; the real
    /// enum also has others, such as Error and Keyword.
    /// </summary>
    public enum PromptStatus
    {
        Cancel = -5002,
        None = 5000,
        OK = 5100
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public class PromptStringOptions
    {
        internal string m_message;

        public PromptStringOptions(string message) { m_message = message; }

        public string DefaultValue { get; set; }
        public bool AllowSpaces { get; set; }
    }

    public class KeywordCollection
    {
        internal List<string> m_keywords = new List<string>();

        internal KeywordCollection() { }

        /// <summary>
        /// The keyword an empty answer takes
        /// </summary>
        public string Default { get; set; }
    }

    public class PromptKeywordOptions
    {
        internal string m_message;
        private KeywordCollection m_keywords = new KeywordCollection();

        public PromptKeywordOptions(string message) { m_message = message; }

        public KeywordCollection Keywords { get { return m_keywords; } }

        /// <summary>
        /// Sets the prompt and the keywords (separated by spaces) it accepts
        /// </summary>
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            // AutoCAD also reads the display keywords in brackets out of the message, but this
            // stub shows the message as given and keeps only the second argument's keywords, split
            // on spaces.
            m_message = messageAndKeywords;
            m_keywords.m_keywords.Clear();
            m_keywords.m_keywords.AddRange(globalKeywords.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    /// <summary>
    /// The command line of a drawing
    /// </summary>
    public class Editor
    {
        /// <summary>
        /// This stub treats a line equal to this text, or the end of Input, as a cancel and answers
        /// PromptStatus.Cancel, whereas AutoCAD cancels a prompt when the user presses Esc.
        /// </summary>
        private const string kCancel = "*Cancel*";
        private static TextReader m_input = Console.In;
        private static TextWriter m_output = Console.Out;

        internal Editor() { }

        /// <summary>
        /// Where answers to prompts are read from (set by the host)
        /// </summary>
        public static TextReader Input { set { m_input = value; } }

        /// <summary>
        /// Where messages and prompts are written to (set by the host)
        /// </summary>
        public static TextWriter Output { get { return m_output; } set { m_output = value; } }

        public void WriteMessage(string message, params object[] parameter)
        {
            if (null != parameter && parameter.Length > 0)
                message = string.Format(message, parameter);
            m_output.Write(message);
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            string defaultValue = options.DefaultValue ?? "";
            m_output.Write(0 == defaultValue.Length ? options.m_message
                : string.Format("{0} <{1}>: ", options.m_message, defaultValue));
            string line = m_input.ReadLine();
            if (null == line || kCancel == line)
                return new PromptResult(PromptStatus.Cancel, "");

            int space = line.IndexOf(' ');
            if (!options.AllowSpaces && space >= 0)
                line = line.Substring(0, space);
            return new PromptResult(PromptStatus.OK, 0 == line.Length ? defaultValue : line);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                m_output.Write(options.m_message);
                string line = m_input.ReadLine();
                if (null == line || kCancel == line)
                    return new PromptResult(PromptStatus.Cancel, "");

                line = line.Trim();
                if (0 == line.Length)
                {
                    string defaultKeyword = options.Keywords.Default;
                    if (string.IsNullOrEmpty(defaultKeyword))
                        return new PromptResult(PromptStatus.None, "");
                    return new PromptResult(PromptStatus.OK, defaultKeyword);
                }

                // the whole keyword, else the one keyword it abbreviates
                string found = null;
                int count = 0;
                foreach (string keyword in options.Keywords.m_keywords)
                {
                    if (0 == string.Compare(keyword, line, true))
                        return new PromptResult(PromptStatus.OK, keyword);
                    if (keyword.StartsWith(line, StringComparison.OrdinalIgnoreCase))
                    {
                        found = keyword;
                        count++;
                    }
                }
                if (1 == count)
                    return new PromptResult(PromptStatus.OK, found);
                m_output.WriteLine("\nInvalid option keyword.");
            }
        }
    }
}
