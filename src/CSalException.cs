/*
 * Defines an exception that wraps an inner exception and message and records, through settable
 * properties, the class and method where it was raised, plus the enumeration of variable data
 * types.
 */
using System;

using System.Windows.Forms;

namespace SalCDK
{
  public class CSalException : System.Exception
  {
    private string sourceClass;
    private string sourceFcn;

    public CSalException(System.Exception inner, string msg)
      : base(msg, inner)
    {
    }

    public string SourceClass
    {
      get { return sourceClass; }
      set { sourceClass = value; }
    }

    public string SourceFcn
    {
      get { return sourceFcn; }
      set { sourceFcn = value; }
    }
  }

  public enum SalDataType
  {
    Boolean,
    DateTime,
    FileHandle,
    Number,
    SessionHandle,
    SqlHandle,
    String,
    WindowHandle,
    FunctionalVar,
    Any
  }
}
