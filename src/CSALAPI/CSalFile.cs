/*
 * Collects global functions, classes, library include names and a documentation text, then writes
 * them as one outline text file made of ".head" lines and ".data" blocks. It can optionally start
 * an external executable on the written file. The public Add methods only fill lists. Save(path,
 * flag) opens a StreamWriter and calls the private section writers in a fixed order that matches
 * the outline's nesting, and most of those writers emit constant text. Classes and functions write
 * themselves through their own Save methods, which receive the level to use. Every failure
 * surfaces as a CSalException naming the method where it arose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace SalCDK
{
    public class CSalFile
    {
        //**MODULE-LEVEL VARIABLES
        List<CSalFunction> globalFunctions = new List<CSalFunction>();
        /// <summary>
        /// Written in insertion order under Class Definitions by SaveClassDefinitions.
        /// </summary>
        List<CSalClass> myClasses = new List<CSalClass>();
        /// <summary>
        /// When this is still empty, SaveAppDescription writes a default description line instead.
        /// </summary>
        string m_documentation = String.Empty;
        /// <summary>
        /// Set at the start of Save and closed there. The section writers receive it as a parameter
        /// rather than reading the field.
        /// </summary>
        StreamWriter myWriter;
        /// <summary>
        /// GetEXEpath compares this, lowercased, against running process names. It is also the
        /// fallback value GetEXEpath returns when no process matches.
        /// </summary>
        private const string CUR_TD_EXE = "cbi51"; //**NOTE: It seems that each TD version saves to a different condition in .apl)
        /// <summary>
        /// Null until the first AddFileInclude call. SaveLibraries uses null to choose between an
        /// empty Libraries heading and one with File Include children.
        /// </summary>
        private List<string> m_fileIncludes = null;

        //**SAVE TO DYNALIB STATE
        private static bool m_saveAsDynalib;
        /// <summary>
        /// The flag is static, so it holds the value from the most recent Save call on any CSalFile
        /// instance, not just this one. It is set before any section is written, so any read during
        /// a Save sees that call's value.
        /// </summary>
        internal static bool SaveAsDynalib()
        {
            return m_saveAsDynalib;
        }

        //**INTERFACE METHODS (Public)*****************************************
        public void AddFunction(CSalFunction salfunc)
        {
            try
            {
                globalFunctions.Add(salfunc);
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error adding function to GlobalFunctions list.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "AddFunction";
                throw cse;
            }
        }
        public void AddClass(CSalClass salClass)
        {
            try
            {
                myClasses.Add(salClass);
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error adding class to list.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "AddClass";
                throw cse;
            }
        }
        public void AddFileInclude(string fileName)
        {
            try
            {
                if (m_fileIncludes == null)
                {
                    m_fileIncludes = new List<string>();
                }
                // Duplicates are kept. Each entry becomes its own File Include line, in the order
                // added.
                m_fileIncludes.Add(fileName);
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error adding string to FileInclude list.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "AddFileInclude";
                throw cse;
            }
        }
        public void AddDocumentation(string doc)
        {
            // Replaces any earlier text. SaveAppDescription writes it with WriteLine and no
            // ".head" prefix, so any line breaks in it are copied into the file unchanged.
            m_documentation = doc;
        }
        /// <summary>
        /// Besides skipping the compile step, this also resets the static flag read through
        /// SaveAsDynalib to false.
        /// </summary>
        public void Save(string strPath) //**<== Calls overloaded method with false flag
        {
            Save(strPath, false);
        }
        /// <summary>
        /// Writes the whole file, replacing any existing file at strPath because the writer is
        /// opened with append set to false. It then starts the external executable when
        /// saveAsDynalib is true.
        /// </summary>
        public void Save(string strPath, bool saveAsDynalib)
        {
            try
            {
                //**Set Save as Dynalib state
                m_saveAsDynalib = saveAsDynalib;

                //**Create file and open writer
                myWriter = new StreamWriter(strPath, false);
                //**Save .apl file sections
                SaveAppDescription(myWriter);
                // Sections from here through Libraries use level 1 headings under the level 0
                // application heading written just before.
                SaveDesignTimeSettings(myWriter);
                SaveLibraries(myWriter);
                // Every section written after this line uses level 2 headings, so each nests under
                // Global Declarations. The order of the calls below is the order the sections
                // appear in the file.
                myWriter.WriteLine(".head 1 +  Global Declarations");
                SaveWindowDefaults(myWriter);
                SaveFormats(myWriter);
                SaveExternalFunctions(myWriter);
                SaveConstants(myWriter);
                SaveResources(myWriter);
                SaveVariables(myWriter);
                SaveInternalFunctions(myWriter);
                SaveNamedMenus(myWriter);
                SaveClassDefinitions(myWriter);
                SaveDefaultClasses(myWriter);
                SaveApplicationActions(myWriter);
                //**Close and clean up
                myWriter.Close();
                //**Compile to dynalib, if necessary
                if (saveAsDynalib)
                {
                    // The writer is closed first, which flushes its buffer, so the file on disk is
                    // complete before the process is started. CompileDynalib returns as soon as
                    // the process starts, and Save does not wait for it to finish.
                    CompileDynalib(strPath);
                }

            }
            catch (System.Exception e)
            {
                // A CSalException from a section writer is rethrown as is, so its source fields
                // still name the failing section. Anything else, such as an IOException from
                // opening the file, is wrapped here.
                if (e is CSalException)
                {
                    throw e;
                }
                else
                {
                    CSalException cse = new CSalException(e, "Error writing to file.");
                    cse.SourceClass = "CSalFile";
                    cse.SourceFcn = "Save";
                    throw cse;
                }
            }

        }
        //**SAVE AS DYNALIB HELPER METHODS******
        private void CompileDynalib(string strAplPath)
        {
            try
            {
                // This is a substring test on the whole path. Without a match the user sees a
                // message box, nothing is started, and no exception reaches Save.
                if (strAplPath.Contains(".apl"))
                {
                    //**Add quotes to strAplPath if it contains spaces
                    if (strAplPath.Contains(" "))
                    {
                        // The path goes on the command line after "-m". Unquoted, a space would
                        // split it into separate arguments.
                        strAplPath = "\"" + strAplPath + "\"";
                    }
                    //**Build process that runs Team Developer directly
                    Process procTD = new Process();
                    string strProcLocation = GetEXEpath(); //**Get location of running td.exe process
                    // GetEXEpath may return a quoted path, so the quotes are trimmed off again
                    // because FileName expects the bare path.
                    procTD.StartInfo.FileName = strProcLocation.Trim('"');
                    procTD.StartInfo.Arguments = "-m " + strAplPath;
                    procTD.StartInfo.CreateNoWindow = true;
                    // With UseShellExecute false, FileName is run directly as an executable
                    // instead of being opened through the shell.
                    procTD.StartInfo.UseShellExecute = false;
                    procTD.StartInfo.ErrorDialog = false;
                    //**Start process
                    procTD.Start();
                }
                else
                {

                    MessageBox.Show("To save as Dynalib, the file must have an .apl extension.");
                }
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error compiling .apl file as a Dynalib.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "CompileDynalib";
                throw cse;

            }
        }
        private string GetEXEpath()
        {
            try
            {
                // Scans every running process and returns the executable path of the first whose
                // lowercased name equals CUR_TD_EXE. Because the scan stops at the first match,
                // which copy is used is undefined when several are running.
                foreach (Process p in System.Diagnostics.Process.GetProcesses())
                {
                    // ProcessName carries no file extension, so the comparison is against the bare
                    // name.
                    if (p.ProcessName.ToLower() == CUR_TD_EXE)
                    {
                        //**Get path
                        string strPath = p.MainModule.FileName;
                        //**Add quotes if necessary
                        if (strPath.Contains(" "))
                        {
                            // This quoting is undone by the Trim in CompileDynalib, the only
                            // caller of this method.
                            strPath = "\"" + strPath + "\"";
                        }
                        return strPath;
                    }
                }

                // When no matching process is running, the constant itself is returned, unquoted
                // and without a directory.
                return CUR_TD_EXE;

            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error getting path to Team Developer.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "GetEXEpath";
                throw cse;
            }
        }

        //**NON-INTERFACE METHODS (Private)************************************
        private void SaveAppDescription(StreamWriter writer)
        {
            try
            {
                // This is the file's top heading at level 0, and the sections Save writes after it
                // use level 1 or deeper.
                writer.WriteLine(".head 0 +  Application Description: Unify SQLWindows");
                if (m_documentation == String.Empty)
                {
                    // Written when AddDocumentation was never called or was given an empty string.
                    // A null value instead reaches the else branch, where WriteLine writes an
                    // empty line.
                    writer.WriteLine("Standard Application Template"); //**Default description
                }
                else
                {
                    writer.WriteLine(m_documentation);
                }
                writer.WriteLine(".head 1 -  Outline Version - 4.0.37");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing application Description to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveAppDescription";
                throw cse;
            }
        }
        private void SaveDesignTimeSettings(StreamWriter writer)
        {
            try
            {
                // Every line of this section is fixed text; nothing here depends on the state of
                // this object, so every saved file gets the same design-time settings.
                writer.WriteLine(".head 1 +  Design-time Settings");
                writer.WriteLine(".data VIEWINFO");
                // Each ".data" body line starts with a hex offset followed by groups of hex
                // digits. A full line holds four groups of 16 digits, or 32 bytes, which is why
                // the offsets step 0000, 0020, 0040. The blocks are written verbatim.
                writer.WriteLine("0000: 6F00000001000000 FFFF01000D004347 5458566965775374 6174650400010000");
                writer.WriteLine("0020: 0000000000A50000 002C000000020000 0003000000FFFFFF FFFFFFFFFFFCFFFF");
                writer.WriteLine("0040: FFE2FFFFFFFFFFFF FF000000007C0200 004D010000010000 0001000000010000");
                writer.WriteLine("0060: 00FFFEFF0F410070 0070006C00690063 006100740069006F 006E004900740065");
                writer.WriteLine("0080: 006D0000000000");
                writer.WriteLine(".enddata");
                // Headings inside Design-time Settings use levels 2 and 3, one or two below the
                // level 1 section heading.
                writer.WriteLine(".head 2 -  Outline Window State: Normal");
                writer.WriteLine(".head 2 +  Outline Window Location and Size");
                writer.WriteLine(".data VIEWINFO");
                writer.WriteLine("0000: 6600040003002D00 0000000000000000 0000B71E5D0E0500 1D00FFFF4D61696E");
                writer.WriteLine("0020: 0000000000000000 0000000000000000 0000003B00010000 00000000000000E9");
                writer.WriteLine("0040: 1E800A00008600FF FF496E7465726E61 6C2046756E637469 6F6E730000000000");
                writer.WriteLine("0060: 0000000000000000 0000000000003200 0100000000000000 0000E91E800A0000");
                writer.WriteLine("0080: DF00FFFF56617269 61626C6573000000 0000000000000000 0000000000000000");
                writer.WriteLine("00A0: 3000010000000000 00000000F51E100D 0000F400FFFF436C 6173736573000000");
                writer.WriteLine("00C0: 0000000000000000 0000000000000000");
                writer.WriteLine(".enddata");
                writer.WriteLine(".data VIEWSIZE");
                writer.WriteLine("0000: D000");
                writer.WriteLine(".enddata");
                // Positions and sizes end in an inch mark, escaped as \" inside the C# string.
                writer.WriteLine(".head 3 -  Left: 0.0\"");
                writer.WriteLine(".head 3 -  Top: 0.0\"");
                writer.WriteLine(".head 3 -  Width:  8.013\"");
                writer.WriteLine(".head 3 -  Height: 4.969\"");
                writer.WriteLine(".head 2 +  Options Box Location");
                writer.WriteLine(".data VIEWINFO");
                writer.WriteLine("0000: D4180909B80B1A00");
                writer.WriteLine(".enddata");
                writer.WriteLine(".data VIEWSIZE");
                writer.WriteLine("0000: 0800");
                writer.WriteLine(".enddata");
                writer.WriteLine(".head 3 -  Visible? Yes");
                writer.WriteLine(".head 3 -  Left: 4.15\"");
                writer.WriteLine(".head 3 -  Top: 1.885\"");
                writer.WriteLine(".head 3 -  Width:  3.8\"");
                writer.WriteLine(".head 3 -  Height: 2.073\"");
                writer.WriteLine(".head 2 +  Class Editor Location");
                writer.WriteLine(".head 3 -  Visible? No");
                writer.WriteLine(".head 3 -  Left: 0.575\"");
                writer.WriteLine(".head 3 -  Top: 0.094\"");
                writer.WriteLine(".head 3 -  Width:  5.063\"");
                writer.WriteLine(".head 3 -  Height: 2.719\"");
                writer.WriteLine(".head 2 +  Tool Palette Location");
                writer.WriteLine(".head 3 -  Visible? No");
                writer.WriteLine(".head 3 -  Left: 6.388\"");
                writer.WriteLine(".head 3 -  Top: 0.729\"");
                writer.WriteLine(".head 2 -  Fully Qualified External References? Yes");
                writer.WriteLine(".head 2 -  Reject Multiple Window Instances? No");
                writer.WriteLine(".head 2 -  Enable Runtime Checks Of External References? Yes");
                writer.WriteLine(".head 2 -  Use Release 4.0 Scope Rules? No");
                writer.WriteLine(".head 2 -  Edit Fields Read Only On Disable? No");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Design-Time Settings section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveDesignTimeSettings";
                throw cse;
            }
        }
        private void SaveLibraries(StreamWriter writer)
        {
            try
            {
                // Null, not an empty list, selects the heading with children.
                if (m_fileIncludes != null)
                {
                    writer.WriteLine(".head 1 +  Libraries");
                    foreach (string fi in m_fileIncludes)
                    {
                        // One File Include line is written per AddFileInclude call, at level 2
                        // under the Libraries heading.
                        writer.WriteLine(".head 2 -  File Include: " + fi);
                    }
                }
                else
                {
                    writer.WriteLine(".head 1 -  Libraries");
                }

            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Libraries section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveLibraries";
                throw cse;
            }
        }
        private void SaveWindowDefaults(StreamWriter writer)
        {
            try
            {
                // Each control type gets a "+" heading at level 3 with its property lines at level
                // 4. These are fixed values, and from Data Field onward they are all Use Parent.
                writer.WriteLine(".head 2 +  Window Defaults");
                writer.WriteLine(".head 3 +  Tool Bar");
                writer.WriteLine(".head 4 -  Display Style? Etched");
                writer.WriteLine(".head 4 -  Font Name: Microsoft Sans Serif");
                writer.WriteLine(".head 4 -  Font Size: System Default");
                writer.WriteLine(".head 4 -  Font Enhancement: System Default");
                writer.WriteLine(".head 4 -  Text Color: System Default");
                writer.WriteLine(".head 4 -  Background Color: System Default");
                writer.WriteLine(".head 3 +  Form Window");
                writer.WriteLine(".head 4 -  Display Style? Etched");
                writer.WriteLine(".head 4 -  Font Name: Microsoft Sans Serif");
                writer.WriteLine(".head 4 -  Font Size: System Default");
                writer.WriteLine(".head 4 -  Font Enhancement: System Default");
                writer.WriteLine(".head 4 -  Text Color: System Default");
                writer.WriteLine(".head 4 -  Background Color: System Default");
                writer.WriteLine(".head 3 +  Dialog Box");
                writer.WriteLine(".head 4 -  Display Style? Etched");
                writer.WriteLine(".head 4 -  Font Name: Microsoft Sans Serif");
                writer.WriteLine(".head 4 -  Font Size: System Default");
                writer.WriteLine(".head 4 -  Font Enhancement: System Default");
                writer.WriteLine(".head 4 -  Text Color: System Default");
                writer.WriteLine(".head 4 -  Background Color: System Default");
                writer.WriteLine(".head 3 +  Top Level Table Window");
                writer.WriteLine(".head 4 -  Font Name: Microsoft Sans Serif");
                writer.WriteLine(".head 4 -  Font Size: System Default");
                writer.WriteLine(".head 4 -  Font Enhancement: System Default");
                writer.WriteLine(".head 4 -  Text Color: System Default");
                writer.WriteLine(".head 4 -  Background Color: System Default");
                writer.WriteLine(".head 3 +  Data Field");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Multiline Field");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Spin Field");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Background Text");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Pushbutton");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 3 +  Radio Button");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Check Box");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Option Button");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 3 +  Group Box");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Child Table Window");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  List Box");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Combo Box");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Line");
                writer.WriteLine(".head 4 -  Line Color: Use Parent");
                writer.WriteLine(".head 3 +  Frame");
                writer.WriteLine(".head 4 -  Border Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Picture");
                writer.WriteLine(".head 4 -  Border Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Date Time Picker");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
                writer.WriteLine(".head 3 +  Child Grid Window");
                writer.WriteLine(".head 4 -  Font Name: Use Parent");
                writer.WriteLine(".head 4 -  Font Size: Use Parent");
                writer.WriteLine(".head 4 -  Font Enhancement: Use Parent");
                writer.WriteLine(".head 4 -  Text Color: Use Parent");
                writer.WriteLine(".head 4 -  Background Color: Use Parent");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing WindowDefaults section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveWindowDefaults";
                throw cse;
            }
        }
        private void SaveFormats(StreamWriter writer)
        {
            try
            {
                writer.WriteLine(".head 2 +  Formats");
                writer.WriteLine(".head 3 -  Number: \u000F0\u0010'%'");
                writer.WriteLine(".head 3 -  Number: \u000F#0\u0010");
                writer.WriteLine(".head 3 -  Number: \u000F#\u0001##0\u000200\u0010");
                writer.WriteLine(".head 3 -  Number: \u0003\u000F#\u0001##0\u000200\u0010;'($'\u000F#\u0001##0\u000200\u0010')'");
                writer.WriteLine(".head 3 -  Date/Time: hh:mm:ss AMPM");
                writer.WriteLine(".head 3 -  Date/Time: M/d/yy");
                writer.WriteLine(".head 3 -  Date/Time: MM-dd-yy");
                writer.WriteLine(".head 3 -  Date/Time: dd-MMM-yyyy");
                writer.WriteLine(".head 3 -  Date/Time: MMM d, yyyy");
                writer.WriteLine(".head 3 -  Date/Time: MMM d, yyyy hh:mm AMPM");
                writer.WriteLine(".head 3 -  Date/Time: MMMM d, yyyy hh:mm AMPM");

            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Formats section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveFormats";
                throw cse;
            }
        }
        private void SaveExternalFunctions(StreamWriter writer)
        {
            try
            {
                // Written with "-" because this method writes no entries under the heading;
                // Resources, Variables, Named Menus and Application Actions follow the same
                // pattern.
                writer.WriteLine(".head 2 -  External Functions");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing ExternalFunctions section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveExternalFunctions";
                throw cse;
            }
        }
        private void SaveConstants(StreamWriter writer)
        {
            try
            {
                writer.WriteLine(".head 2 +  Constants");
                // Another verbatim hex block, followed by the System, User and Enumerations
                // headings, each written without entries.
                writer.WriteLine(".data CCDATA");
                writer.WriteLine("0000: 3000000000000000 0000000000000000 00000000");
                writer.WriteLine(".enddata");
                writer.WriteLine(".data CCSIZE");
                writer.WriteLine("0000: 1400");
                writer.WriteLine(".enddata");
                writer.WriteLine(".head 3 -  System");
                writer.WriteLine(".head 3 -  User");
                writer.WriteLine(".head 3 -  Enumerations");
            }

            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Constants section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveConstants";
                throw cse;
            }
        }
        private void SaveResources(StreamWriter writer)
        {
            try
            {
                writer.WriteLine(".head 2 -  Resources");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Resources section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveResources";
                throw cse;
            }
        }
        private void SaveVariables(StreamWriter writer)
        {
            try
            {
                writer.WriteLine(".head 2 -  Variables");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Variables section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveVariables";
                throw cse;
            }
        }
        private void SaveInternalFunctions(StreamWriter writer)
        {
            try
            {
                //**Don't write a section if no functions to save
                if (globalFunctions.Count > 0)
                {
                    // Written only when at least one global function was added; otherwise the
                    // childless "-" heading below is used.
                    writer.WriteLine(".head 2 +  Internal Functions");
                    foreach (CSalFunction func in globalFunctions)
                    {
                        // Global functions are saved at level 3 under this level 2 heading, with
                        // true where CSalClass passes false for its member functions.
                        func.Save(writer, 3, true);
                    }
                }
                else
                {
                    writer.WriteLine(".head 2 -  Internal Functions");
                }

            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Internal Functions section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveInternalFunctions";
                throw cse;
            }
        }
        private void SaveNamedMenus(StreamWriter writer)
        {
            try
            {
                writer.WriteLine(".head 2 -  Named Menus");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Named Menus section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveNamedMenus";
                throw cse;
            }
        }
        private void SaveClassDefinitions(StreamWriter writer)
        {
            try
            {
                if (myClasses.Count > 0)
                {
                    writer.WriteLine(".head 2 +  Class Definitions");
                    foreach (CSalClass sc in myClasses)
                    {
                        // Each class writes its own heading at level 3 and its content deeper; see
                        // CSalClass.Save for the level layout.
                        sc.Save(writer, 3);
                    }
                }
                else
                {
                    writer.WriteLine(".head 2 -  Class Definitions");
                }

            }
            catch (System.Exception e)
            {
                // A CSalException from CSalClass.Save is passed on unchanged, so its source fields
                // still point at the class that failed.
                if (e is CSalException)
                {
                    throw e;

                }
                else
                {
                    CSalException cse = new CSalException(e, "Error writing Class Definitions section to .apl file.");
                    cse.SourceClass = "CSalFile";
                    cse.SourceFcn = "SaveClassDefinitions";
                    throw cse;
                }
            }
        }
        private void SaveDefaultClasses(StreamWriter writer)
        {
            try
            {
                // A fixed list of control types. Only the MDI Window and Quest Child Window
                // entries carry a class name; the others are left empty.
                writer.WriteLine(".head 2 +  Default Classes");
                writer.WriteLine(".head 3 -  MDI Window: cBaseMDI");
                writer.WriteLine(".head 3 -  Form Window:");
                writer.WriteLine(".head 3 -  Dialog Box:");
                writer.WriteLine(".head 3 -  Table Window:");
                writer.WriteLine(".head 3 -  Quest Window:");
                writer.WriteLine(".head 3 -  Data Field:");
                writer.WriteLine(".head 3 -  Spin Field:");
                writer.WriteLine(".head 3 -  Multiline Field:");
                writer.WriteLine(".head 3 -  Pushbutton:");
                writer.WriteLine(".head 3 -  Radio Button:");
                writer.WriteLine(".head 3 -  Option Button:");
                writer.WriteLine(".head 3 -  Child Grid:");
                writer.WriteLine(".head 3 -  Check Box:");
                writer.WriteLine(".head 3 -  Child Table:");
                writer.WriteLine(".head 3 -  Quest Child Window: cQuickDatabase");
                writer.WriteLine(".head 3 -  List Box:");
                writer.WriteLine(".head 3 -  Combo Box:");
                writer.WriteLine(".head 3 -  Picture:");
                writer.WriteLine(".head 3 -  Vertical Scroll Bar:");
                writer.WriteLine(".head 3 -  Horizontal Scroll Bar:");
                writer.WriteLine(".head 3 -  Column:");
                writer.WriteLine(".head 3 -  Background Text:");
                writer.WriteLine(".head 3 -  Group Box:");
                writer.WriteLine(".head 3 -  Line:");
                writer.WriteLine(".head 3 -  Frame:");
                writer.WriteLine(".head 3 -  Custom Control:");
                writer.WriteLine(".head 3 -  ActiveX:");
                writer.WriteLine(".head 3 -  Date Picker:");
                writer.WriteLine(".head 3 -  Date Time Picker:");
                writer.WriteLine(".head 3 -  Tab Bar:");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Default Classes section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveDefaultClasses";
                throw cse;
            }
        }
        private void SaveApplicationActions(StreamWriter writer)
        {
            try
            {
                // This is the last section in the file, and Save closes the writer right after
                // this call returns.
                writer.WriteLine(".head 2 -  Application Actions");
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error writing Application Actions section to .apl file.");
                cse.SourceClass = "CSalFile";
                cse.SourceFcn = "SaveApplicationActions";
                throw cse;
            }
        }

    }
}
