/*
 * Builds an in-memory function (its name, optional return value, parameters, local variables,
 * description and indented action lines) and writes it to a StreamWriter as ".head N" outline
 * lines. CSalVariable renders each parameter, local and return type, and LineOfCode holds each
 * action line with its indent relative to the Actions node. Save writes whatever has been added so
 * far and also sets the child markers on the stored lines. Most methods wrap a failure in a
 * CSalException that names the class and method. AddLine and Save pass a CSalException raised
 * below them through unchanged.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Windows.Forms;

namespace SalCDK
{
  public class CSalFunction
  {
    /// <summary>
    /// Line length above which AddLine splits text; BreakupLineOfCode also uses it as the hard cut
    /// point and as the start index of its backward comma search.
    /// </summary>
    private const int MAX_LINE_LENGTH = 200;

    private string m_funcName;
    private List<CSalVariable> m_params = new List<CSalVariable>();
    private CSalVariable m_returnValue;
    /// <summary>
    /// Stays null until the first AddLocalVariable call; Save uses that null to write a leaf "Local
    /// variables" node.
    /// </summary>
    private List<CSalVariable> m_localVars;
    private List<LineOfCode> m_lines = new List<LineOfCode>();
    /// <summary>
    /// Empty by default, which makes Save write a bare "Description:" node.
    /// </summary>
    private string m_funcDescription = string.Empty;

    /// <summary>
    /// returnValue may be null, meaning the function returns nothing; Save then writes "Returns" as
    /// a leaf with no type line under it.
    /// </summary>
    public CSalFunction(string funcName, CSalVariable returnValue)
    {
      m_funcName = funcName;
      m_returnValue = returnValue;
    }

    public void AddParameter(CSalVariable param)
    {
      try
      {
        m_params.Add(param);
      }
      catch (System.Exception ex)
      {
        CSalException CDKex = new CSalException(ex, "Error adding parameter to list for function " + m_funcName + ".");
        CDKex.SourceClass = "CSalFunction";
        CDKex.SourceFcn = "AddParameter";
        throw CDKex;
      }
    }

    /// <summary>
    /// pLevel is the indent relative to the Actions node, and Save adds it to the Actions depth
    /// plus one. A null pLineOfCode fails on Length and is wrapped as an AddLine error.
    /// </summary>
    public void AddLine(string pLineOfCode, long pLevel)
    {
      try
      {
        // If we have a string that is over some arbitrary character length, Sal will not load properly in a couple different ways 
        // (Docs crash or the function line says it is blank according to the Dynamic Debugging Window or internal error #8007), so we break it up here.
        if (pLineOfCode.Length > MAX_LINE_LENGTH)
        {
          BreakupLineOfCode(ref pLineOfCode);
        }
        m_lines.Add(new LineOfCode(pLineOfCode, pLevel));
      }
      catch (System.Exception ex)
      {
        // Rethrown as is, so an error already wrapped by BreakupLineOfCode keeps its own SourceFcn
        // instead of being wrapped a second time.
        if (ex is CSalException)
        {
          throw ex;
        }
        CSalException CDKex = new CSalException(ex, "Error adding line of code to list for function " + m_funcName + ".");
        CDKex.SourceClass = "CSalFunction";
        CDKex.SourceFcn = "AddLine";
        throw CDKex;
      }
    }

    /// <summary>
    /// Names are compared with ==, so the check is case-sensitive; a later variable with an
    /// existing name is silently ignored and the first one's type is kept.
    /// </summary>
    public void AddLocalVariable(CSalVariable var)
    {
      try
      {
        if (m_localVars == null)
        {
          m_localVars = new List<CSalVariable>();
        }
        foreach (CSalVariable localVar in m_localVars)
        {
          if (localVar.GetName() == var.GetName())
          {
            return;
          }
        }
        m_localVars.Add(var);
      }
      catch (System.Exception ex)
      {
        CSalException CDKex = new CSalException(ex, "Error adding local variable to list for function " + m_funcName + ".");
        CDKex.SourceClass = "CSalFunction";
        CDKex.SourceFcn = "AddLocalVariable";
        throw CDKex;
      }
    }

    public void AddDescription(string description)
    {
      m_funcDescription = description;
    }

    /// <summary>
    /// Writes the function as a tree of ".head N" lines, where N is the depth, "+" marks a node
    /// with children written below it and "-" a leaf. level is the depth of the Function node, its
    /// children go at level+1, and each variable's own Save adds one more.
    /// </summary>
    internal void Save(System.IO.StreamWriter writer, long level, bool isGlobal)
    {
      // Function node and description.
      try
      {
        // The "! __exported" suffix is added only when the static CSalFile.SaveAsDynalib() check
        // is true and the function is global.
        if (CSalFile.SaveAsDynalib() && isGlobal)
          writer.WriteLine(".head " + level.ToString() + " +  Function: " + m_funcName + "   ! __exported");
        else
          writer.WriteLine(".head " + level.ToString() + " +  Function: " + m_funcName);
        level++;
        if (m_funcDescription == string.Empty)
        {
          writer.WriteLine(".head " + level.ToString() + " -  Description:");
        }
        else
        {
          writer.WriteLine(".head " + level.ToString() + " -  Description:  " + m_funcDescription);
        }

        // Return type
        if (m_returnValue == null)
        {
          writer.WriteLine(".head " + level.ToString() + " -  Returns");
        }
        else
        {
          writer.WriteLine(".head " + level.ToString() + " +  Returns");
          // The type line sits one deeper than Returns, and a class name one deeper again; both
          // increments are undone so Parameters stays a sibling of Returns.
          level++;
          writer.WriteLine(".head " + level.ToString() + " -  " + m_returnValue.GetReturnType());

          // Compares against the exact text GetReturnType returns for FunctionalVar, so changing
          // that string would stop the class line from being written here.
          if (m_returnValue.GetReturnType() == "FunctionalVar: " && m_returnValue.GetClassName() != string.Empty)
          {
            level++;
            writer.WriteLine(".head " + level.ToString() + " -  Class: " + m_returnValue.GetClassName());
            level--;
          }
          level--;
        }

        // Parameters
        if (m_params.Count > 0)
        {
          writer.WriteLine(".head " + level.ToString() + " +  Parameters");
          // param.Save increments level itself, so each parameter lands one deeper than the
          // Parameters node, in the order added.
          foreach (CSalVariable param in m_params)
          {
            param.Save(writer, level);
          }
        }
        else
        {
          writer.WriteLine(".head " + level.ToString() + " -  Parameters");
        }

        // Make this a static node that Sal makes by default for all functions, even if there are no local variables.
        writer.WriteLine(".head " + level.ToString() + " -  Static Variables");


        // Add local variable information if there are any.
        if (m_localVars == null)
        {
          writer.WriteLine(".head " + level.ToString() + " -  Local variables");
        }
        else
        {
          // Each local is saved one deeper than this node, in the order added, with duplicate
          // names already dropped by AddLocalVariable.
          writer.WriteLine(".head " + level.ToString() + " +  Local variables");
          foreach (CSalVariable localVar in m_localVars)
          {
            localVar.Save(writer, level);
          }
        }

        // Write out the lines of code.
        if (m_lines.Count > 0)
        {
          // In this first pass a line gets the "+" marker when the next line is indented deeper.
          // For indents 0,1,1,0 only the first line is marked; for 0,2 the first is marked even
          // though a level is skipped.
          long prevIndentLevel = m_lines[0].IndentLevel;
          for (int i = 1; i < m_lines.Count; i++)
          {
            if (m_lines[i].IndentLevel > prevIndentLevel)
            {
              m_lines[i - 1].SetChildLines(true);
            }
            prevIndentLevel = m_lines[i].IndentLevel;
          }


          writer.WriteLine(".head " + level.ToString() + " +  Actions");
          level++;
          foreach (LineOfCode line in m_lines)
          {
            // For example, with the function at level 1, Actions is written at 2 and level becomes
            // 3, so a line with IndentLevel 2 is written as ".head 5".
            long iLev = level + line.IndentLevel;

            string strLine = ".head " + iLev.ToString();
            if (line.hasChildLines)
            {
              strLine = strLine + " +  ";
            }
            else
            {
              strLine = strLine + " -  ";
            }
            // A line split by BreakupLineOfCode still holds its embedded newlines, so its later
            // pieces follow as plain physical lines without their own ".head" prefix.
            strLine = strLine + line.Text;
            writer.WriteLine(strLine);
          }
        }
        else
        {
          writer.WriteLine(".head " + level.ToString() + " -  Actions");
        }
      }
      catch (System.Exception ex)
      {
        // Lets a CSalException from a variable's Save or GetReturnType through unchanged.
        if (ex is CSalException)
        {
          throw ex;
        }
        CSalException CDKex = new CSalException(ex, "Error writing function " + m_funcName + " to .apl file.");
        CDKex.SourceClass = "CSalFunction";
        CDKex.SourceFcn = "Save";
        throw CDKex;
      }

    }

    /// <summary>
    /// Splits line into pieces near MAX_LINE_LENGTH joined by Environment.NewLine, cutting just
    /// after the last space within the limit. For example, a 250-character line with spaces at 150
    /// and 230 becomes characters 0 to 150 (ending in the space), a newline, then the remaining 99
    /// characters.
    /// </summary>
    private void BreakupLineOfCode(ref string line)
    {
      string currentLine = line;
      string returnString = string.Empty;
      int indexOfSpace = 0;
      int indexOfBreakSpot = 0;
      bool endOfString = false;

      try
      {
        // Walks forward space by space, with indexOfBreakSpot trailing one past the last space
        // found within the limit.
        while (indexOfSpace > -1)
        {
          indexOfSpace = currentLine.IndexOf(" ", indexOfBreakSpot);

          if (indexOfSpace == -1)
          {
            endOfString = true;
            indexOfSpace = currentLine.Length;
          }

          if (indexOfSpace > MAX_LINE_LENGTH)
          {
            // A break spot under 20 means no usable space near the start, so the cut goes after
            // the last comma at or before index 200, or straight at 200 if there is none; a comma
            // at index 0 is not used. For example, 450 characters without spaces or commas give
            // pieces of 200, 200 and 50.
            if (indexOfBreakSpot < 20)
            {
              if (currentLine.LastIndexOf(",", MAX_LINE_LENGTH) > 0)
              {
                indexOfBreakSpot = currentLine.LastIndexOf(",", MAX_LINE_LENGTH) + 1;
              }
              else
              {
                indexOfBreakSpot = MAX_LINE_LENGTH;
              }
            }
            returnString = returnString + currentLine.Substring(0, indexOfBreakSpot) + System.Environment.NewLine;
            currentLine = currentLine.Substring(indexOfBreakSpot);
            // Once the rest fits, it is appended and the loop ends; otherwise the search restarts
            // on the remainder from index 0.
            if (currentLine.Length <= MAX_LINE_LENGTH)
            {
              returnString = returnString + currentLine;
              indexOfSpace = -1;
              break;
            }
            indexOfSpace = 0;
            indexOfBreakSpot = 0;
            endOfString = false;
          }
          else
          {
            if (endOfString)
            {
              returnString = returnString + currentLine;
              break;
            }
            else
            {
              indexOfBreakSpot = indexOfSpace + 1;
            }
          }
        }

        line = returnString;
      }
      catch (System.Exception ex)
      {
        CSalException CDKex = new CSalException(ex, "Error breaking up too-large line of code for function " + m_funcName + ".");
        CDKex.SourceClass = "CSalFunction";
        CDKex.SourceFcn = "BreakupLineOfCode";
        throw CDKex;
      }
    }
  }

  /// <summary>
  /// Describes one parameter, local variable or return value by name, type, by-reference flag,
  /// optional class name and array flag, and renders it as one ".head" line.
  /// </summary>
  public class CSalVariable
  {
    private string m_varName;
    private SalDataType m_varType;
    private bool m_byRef;
    private string m_className;
    private bool m_isArray;
    /// <summary>
    /// Zero by default, which Save writes as an open "[ * ]" range; only values above zero are
    /// written as a number.
    /// </summary>
    private int m_indexRange;

    public CSalVariable(string varName, SalDataType varType, bool byRef)
      : this(varName, varType, byRef, string.Empty, false)
    { }

    public CSalVariable(string varName, SalDataType varType, bool byRef, string className)
      : this(varName, varType, byRef, className, false)
    { }

    public CSalVariable(string varName, SalDataType varType, bool byRef, string className, bool isArray)
    {
      m_varName = varName;
      m_varType = varType;
      m_byRef = byRef;
      m_className = className;
      m_isArray = isArray;
    }

    /// <summary>
    /// Only affects output when the variable was created with isArray true.
    /// </summary>
    public void SetIndexRange(int len)
    {
      m_indexRange = len;
    }

    /// <summary>
    /// level is the parent node's depth, and the variable line goes one deeper. For example, a
    /// Number array "nItems" with range 10 under a node at level 3 gives ".head 4 -  Number:
    /// nItems[ 10 ]". For a FunctionalVar with a class name, a "Class:" line follows one level
    /// deeper still.
    /// </summary>
    internal void Save(System.IO.StreamWriter writer, long level)
    {
      try
      {
        level++;
        string strLine = ".head " + level.ToString() + " -  ";

        if (m_byRef && m_varType != SalDataType.FunctionalVar) // By Ref functional vars are also called Reciever Vars
        {
          strLine = strLine + "Receive ";
        }

        strLine = strLine + GetReturnType();
        strLine = strLine + m_varName;
        if (m_isArray)
        {
          strLine = strLine + "[ ";
          if (m_indexRange > 0)  // Need to save limited index range if applicable
          {
            strLine = strLine + m_indexRange.ToString();
          }
          else  // No range, so just use *
          {
            strLine = strLine + "*";
          }
          strLine = strLine + " ]";
        }

        writer.WriteLine(strLine);

        if (m_varType == SalDataType.FunctionalVar)
        {
          if (m_className != string.Empty)
          {
            level++;
            writer.WriteLine(".head " + level.ToString() + " -  Class: " + m_className);
          }
        }
      }
      catch (System.Exception ex)
      {
        CSalException CDKex = new CSalException(ex, "Error writing variable " + m_varName + " to .apl file.");
        CDKex.SourceClass = "CSalVariable";
        CDKex.SourceFcn = "Save";
        throw CDKex;
      }
    }

    /// <summary>
    /// Each result ends in ": " so callers can append the name directly. Any is written as "String:
    /// ", and a value outside the listed cases yields an empty string.
    /// </summary>
    internal string GetReturnType()
    {
      try
      {
        switch (m_varType)
        {
          case SalDataType.Boolean:
            return "Boolean: ";

          case SalDataType.DateTime:
            return "Date/Time: ";

          case SalDataType.FileHandle:
            return "File Handle: ";

          case SalDataType.Number:
            return "Number: ";

          case SalDataType.SessionHandle:
            return "Session Handle: ";

          case SalDataType.SqlHandle:
            return "Sql Handle: ";

          case SalDataType.String:
            return "String: ";

          case SalDataType.WindowHandle:
            return "Window Handle: ";

          case SalDataType.FunctionalVar:
            return "FunctionalVar: ";

          case SalDataType.Any:
            return "String: ";
        }
        return string.Empty;
      }
      catch (System.Exception ex)
      {
        CSalException CDKex = new CSalException(ex, "Error getting type for variable " + m_varName + ".");
        CDKex.SourceClass = "CSalVariable";
        CDKex.SourceFcn = "GetReturnType";
        throw CDKex;
      }
    }

    internal string GetClassName()
    {
      return m_className;
    }

    internal string GetName()
    {
      return m_varName;
    }
  }

  /// <summary>
  /// Holds one action line: its text (possibly with embedded newlines), its indent relative to the
  /// Actions node, and whether the next line nests under it, which CSalFunction.Save decides.
  /// </summary>
  class LineOfCode
  {
    internal string Text;
    internal long IndentLevel;
    internal bool hasChildLines;

    internal LineOfCode(string pText, long pIndentlevel)
    {
      Text = pText;
      IndentLevel = pIndentlevel;
      hasChildLines = false;
    }

    internal void SetChildLines(bool bSet)
    {
      hasChildLines = bSet;
    }
  }
}
