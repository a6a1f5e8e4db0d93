/*
 * Wraps a COM script host, created from a class ID and set to VBScript, so that .NET objects can
 * be exposed to scripts by name and the host can run loaded code, single statements, expressions
 * and named procedures. The constructor registers Form, Picker and the caller's objects.
 * AddTagValue, AddTable and AddChart register more wrappers. AddCode loads the script text and
 * keeps it in code. The error handlers split that text on newlines to show the failing source
 * line, and RunIfExists searches it, so AddCode should come before Run, Exec or RunIfExists. Calc
 * returns "err" on failure and AddChart ignores failures; the other methods show script errors
 * through mg.Message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PelneRix
{
    public class VbScript
    {
        /// <summary>
        /// Late-bound handle to the host, so calls such as Error.line are resolved only at run
        /// time.
        /// </summary>
        protected dynamic m_ScriptObj;
        /// <summary>
        /// Text last passed to AddCode, read by the error handlers and by RunIfExists.
        /// </summary>
        protected string code = "";

        public FormObj Form = new FormObj();
        public VbPicker vbPicker = new VbPicker();


        public VbScript(List<ScriptObject> Objects)
        {
            try
            {

                m_ScriptObj = GetScriptObject();
                // Form and Picker become global names that script code can reference directly.
                m_ScriptObj.AddObject("Form", Form, false);
                m_ScriptObj.AddObject("Picker", vbPicker, false);
                foreach (ScriptObject o in Objects)
                    m_ScriptObj.AddObject(o.Name, o.Object);
            }
            catch (Exception ex)
            {
                string desc = "";
                string[] lines = code.Split('\n');
                int l = m_ScriptObj == null ? -1 : m_ScriptObj.Error.line;
                if(l > 0)
                    l--;
                // Only an index inside the stored text gets the detailed message; any other index
                // falls back to the exception text.
                if (l >= 0 && l < lines.Length)
                {
                    mg.Message("" + Properties.Resources.ScriptError + "\n" + m_ScriptObj.Error.description + "\n" + "Line " + (l + 1) + "\n" + "Column " + m_ScriptObj.Error.column + "\n" + lines[l]);
                }
                else
                {
                    mg.Message("" + Properties.Resources.ScriptError + "\n" + ex.Message);
                }
            }
        }

        public void Exec(string s)
        {
            try
            {
                // Single quotes become double quotes, so callers can write string literals without
                // escaping: Msg 'hi' runs as Msg "hi".
                string s2 = s.Replace("'", "\"");
                m_ScriptObj.ExecuteStatement(s2);
            }
            catch
            {
                if(code == null)
                {
                    mg.Message("No code to run ", false);
                }
                else
                {
                    string desc = "";
                    string[] lines = code.Split('\n');
                    int l = m_ScriptObj.Error.line;
                    if (l > 0)
                        l--;
                    if (l >= 0 && l < lines.Length)
                    {
                        mg.Message("" + Properties.Resources.ScriptError + "\n" + m_ScriptObj.Error.description + "\n" + "Line " + (l + 1) + "\n" + "Column " + m_ScriptObj.Error.column + "\n" + lines[l]);
                    }
                }

            }
        }


        public string Calc(string eq)
        {
            string result = "";
            try
            {
                string e = eq.Replace("'", "\"");
                // Eval returns the value of the expression. A null value leaves the empty string,
                // so "" means nothing came back and "err" means evaluation threw.
                object ret = m_ScriptObj.Eval(e);
                if (ret != null)
                    result = ret.ToString();
            }
            catch
            {
                string err = m_ScriptObj.Error.Description;
                result = "err";
            }

            return result;
        }





        public static object GetScriptObject()
        {
            // The host is created from its class ID. Language is set before it is returned, so
            // every instance runs VBScript.
            Type t = Type.GetTypeFromCLSID(Guid.Parse("0E59F1D5-1FBE-11D0-8FF2-00A0D10038BC"));
            dynamic ScriptObj = Activator.CreateInstance(t, false);
            ScriptObj.Language = "vbscript";
            return ScriptObj;
        }

        public void RunIfExists(string Method)
        {
            // This is a plain substring test on the whole text, so the name matches anywhere in
            // it, including inside a longer identifier, and Run is then attempted.
            if (code.Contains(Method))
            {
                Run(Method);

            }
        }


        public void Run(string Method)
        {
            try
            {
                // Trim lets a name padded with whitespace, such as " Init ", still resolve.
                m_ScriptObj.Run(Method.Trim());
            }
            catch
            {
                string desc = "";
                string[] lines = code.Split('\n');
                int l = m_ScriptObj.Error.line;
                if (l > 0)
                    l--;
                if (l >= 0)
                {
                    mg.Message("" + Properties.Resources.ScriptError + "\n" + m_ScriptObj.Error.description + "\n" + "Line " + (l + 1) + "\n" + "Column " + m_ScriptObj.Error.column + "\n" + lines[l]);
                }
            }
        }

        public void AddTagValue(TagValue tv)
        {
            try
            {
                // Each tag is wrapped and exposed under its Tag string, which scripts then use as
                // a variable name.
                VbTagValue vtv = new VbTagValue(tv);
                m_ScriptObj.AddObject(tv.Tag, vtv);
            }
            catch (Exception ex)
            {
                mg.Message("" + Properties.Resources.ScriptError + "\n" + tv.Tag + "\n" + ex.Message);
            }
        }
        public void AddTable(FormTable table)
        {
            try
            {
                VbTable vt = new VbTable(table);
                m_ScriptObj.AddObject(table.Name, vt);
            }
            catch (Exception ex)
            {
                mg.Message("" + Properties.Resources.ScriptError + "\n" + table.Name + "\n" + ex.Message);
            }
        }

        public void AddChart(LinearChart chart)
        {
            try
            {
                // A chart with an empty VbName is not exposed, and any failure here is dropped
                // without a message.
                if (chart.VbName != "")
                {
                    VbChart vbc = new VbChart(chart);

                    m_ScriptObj.AddObject(chart.VbName, vbc);
                }
            }
            catch
            {

            }
        }

        public void AddCode(string Code)
        {
            // The text is stored first so the handler below can show the line that failed to load.
            code = Code;
            try
            {
                m_ScriptObj.AddCode(code);
            }
            catch
            {
                string desc = "";
                string[] lines = code.Split('\n');
                int l = m_ScriptObj.Error.line;
                if (l > 0)
                    l--;
                if (l >= 0)
                {
                    mg.Message("" + Properties.Resources.ScriptError + "\n" + m_ScriptObj.Error.description + "\n" + "Line " + (l + 1) + "\n" + "Column " + m_ScriptObj.Error.column + "\n" + lines[l]);
                }
            }
        }
    }

}
