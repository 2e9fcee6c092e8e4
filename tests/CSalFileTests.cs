/*
 * Builds outlines with the SalCDK classes, saves each to a fresh temporary .apl file and compares
 * the written text with expected .head lines. Expected text is joined with the platform newline
 * and ends with one, so each check matches whole lines. The tests cover where functions and
 * classes are placed, how long action lines are split, the defaults for libraries and description,
 * dynalib export, and how failures are wrapped.
 */
using System;
using System.IO;
using System.Linq;
using SalCDK;
using Xunit;

namespace SalCDK.Tests
{
  //** All tests save through CSalFile, whose dynalib state is static: they stay in this one class, so xunit runs them one at a time.
  public class CSalFileTests
  {
    private static string TempApl()
    {
      // A GUID in "N" format is 32 hex digits without hyphens, so every save gets its own file
      // name.
      return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".apl");
    }

    private static string Saved(CSalFile file)
    {
      string path = TempApl();
      file.Save(path);
      return File.ReadAllText(path);
    }

    private static string Block(params string[] lines)
    {
      // The trailing newline makes the last expected line match a whole line, not a prefix:
      // Block("a", "b") gives "a", newline, "b", newline.
      return string.Join(Environment.NewLine, lines) + Environment.NewLine;
    }

    [Fact]
    public void GlobalFunctionIsSavedUnderInternalFunctions()
    {
      CSalFunction func = new CSalFunction("Total", new CSalVariable("nTotal", SalDataType.Number, false));
      func.AddDescription("Adds up the values.");
      func.AddParameter(new CSalVariable("nSum", SalDataType.Number, true));
      // The fifth argument together with SetIndexRange(10) produces the "nValues[ 10 ]" array form
      // in the output.
      CSalVariable values = new CSalVariable("nValues", SalDataType.Number, false, string.Empty, true);
      values.SetIndexRange(10);
      func.AddParameter(values);
      // The class name given here is written as a Class line one level below the parameter.
      func.AddParameter(new CSalVariable("fCounter", SalDataType.FunctionalVar, false, "cCounter"));
      func.AddLocalVariable(new CSalVariable("nIndex", SalDataType.Number, false));
      // The same local is added twice, yet the expected block lists nIndex once, so the output
      // must hold only one copy.
      func.AddLocalVariable(new CSalVariable("nIndex", SalDataType.Number, false));
      func.AddLine("If nSum > 0", 0);
      func.AddLine("Set nSum = 0", 1);
      func.AddLine("Return nSum", 0);
      CSalFile file = new CSalFile();
      file.AddFunction(func);

      // The block runs from the section header to the next section, so nothing extra may appear in
      // between. Sections with children are marked "+", and empty ones such as Static Variables
      // are marked "-".
      Assert.Contains(Block(
        ".head 2 +  Internal Functions",
        ".head 3 +  Function: Total",
        ".head 4 -  Description:  Adds up the values.",
        ".head 4 +  Returns",
        ".head 5 -  Number: ",
        ".head 4 +  Parameters",
        ".head 5 -  Receive Number: nSum",
        ".head 5 -  Number: nValues[ 10 ]",
        ".head 5 -  FunctionalVar: fCounter",
        ".head 6 -  Class: cCounter",
        ".head 4 -  Static Variables",
        ".head 4 +  Local variables",
        ".head 5 -  Number: nIndex",
        ".head 4 +  Actions",
        ".head 5 +  If nSum > 0",
        ".head 6 -  Set nSum = 0",
        ".head 5 -  Return nSum",
        ".head 2 -  Named Menus"), Saved(file));
    }

    [Theory]
    [InlineData("Set sText = ", " ")]                  //** broken at spaces
    [InlineData("Call F(", ",")]                       //** no space to break at: broken at commas
    [InlineData("Call F(s, '", "x")]                   //** a comma before the last space, then no space
    public void LongLineIsBrokenIntoPiecesOfAtMost200Characters(string start, string separator)
    {
      // Sixty items, 10 of 7 characters and 50 of 8, make 470 characters. With 59 separators, the
      // start text and "')", the first case has 543 characters, so at least three pieces are
      // needed.
      string line = start + string.Join(separator, Enumerable.Range(0, 60).Select(i => "abcdef" + i)) + "')";
      CSalFunction func = new CSalFunction("Long", null);
      func.AddLine(line, 0);
      CSalFile file = new CSalFile();
      file.AddFunction(func);

      string[] saved = Saved(file).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
      int first = Array.IndexOf(saved, ".head 4 +  Actions") + 1;
      string[] pieces = saved.Skip(first).TakeWhile(l => !l.StartsWith(".head 2")).ToArray();
      // The 11-character head prefix is cut from the first piece only, so concatenating the pieces
      // must rebuild the line exactly, with no characters added or lost.
      pieces[0] = pieces[0].Substring(".head 4 -  ".Length);

      Assert.True(pieces.Length > 1);
      Assert.All(pieces, piece => Assert.True(piece.Length <= 200, piece.Length + " characters: " + piece));
      Assert.Equal(line, string.Concat(pieces));
    }

    [Fact]
    public void FunctionalClassIsSavedUnderClassDefinitions()
    {
      CSalClass salClass = new CSalClass("cCounter");
      salClass.AddDescription("Counts calls.");
      salClass.AddDerivedFrom("cBase");
      salClass.AddDerivedFrom("cLogged");
      salClass.AddLocalVariable(new CSalVariable("nCount", SalDataType.Number, false));
      salClass.AddFunction(new CSalFunction("Increment", null));
      CSalFile file = new CSalFile();
      file.AddClass(salClass);

      // Each base class gets its own Class line in the order it was added. A function with nothing
      // added still writes all six subsections, each marked "-".
      Assert.Contains(Block(
        ".head 2 +  Class Definitions",
        ".head 3 +  Functional Class: cCounter",
        ".head 4 -  Description:  Counts calls.",
        ".head 4 +  Derived From",
        ".head 5 -  Class: cBase",
        ".head 5 -  Class: cLogged",
        ".head 4 -  Class Variables",
        ".head 4 +  Instance Variables",
        ".head 5 -  Number: nCount",
        ".head 4 +  Functions",
        ".head 5 +  Function: Increment",
        ".head 6 -  Description:",
        ".head 6 -  Returns",
        ".head 6 -  Parameters",
        ".head 6 -  Static Variables",
        ".head 6 -  Local variables",
        ".head 6 -  Actions",
        ".head 2 +  Default Classes"), Saved(file));
    }

    [Fact]
    public void LibrariesAndDescriptionAreSavedWithTheirDefaults()
    {
      CSalFile file = new CSalFile();
      file.AddFileInclude("qckttip.apl");
      file.AddDocumentation("Order entry helpers");
      string saved = Saved(file);
      // The description text goes on the line after the header, with no prefix. Without one,
      // "Standard Application Template" is written.
      Assert.StartsWith(Block(".head 0 +  Application Description: Unify SQLWindows", "Order entry helpers"), saved);
      Assert.Contains(Block(".head 1 +  Libraries", ".head 2 -  File Include: qckttip.apl", ".head 1 +  Global Declarations"), saved);

      string empty = Saved(new CSalFile());
      Assert.StartsWith(Block(".head 0 +  Application Description: Unify SQLWindows", "Standard Application Template"), empty);
      Assert.Contains(Block(".head 1 -  Libraries", ".head 1 +  Global Declarations"), empty);
      Assert.Contains(Block(".head 2 -  Internal Functions", ".head 2 -  Named Menus", ".head 2 -  Class Definitions"), empty);
    }

    [Fact]
    public void SaveAsDynalibExportsGlobalFunctionsAndStartsTeamDeveloper()
    {
      CSalClass salClass = new CSalClass("cCounter");
      salClass.AddFunction(new CSalFunction("Increment", null));
      CSalFile file = new CSalFile();
      file.AddFunction(new CSalFunction("Greet", null));
      file.AddClass(salClass);
      string path = TempApl();
      string apd = Path.ChangeExtension(path, ".apd");

      // With dynalib set, global function headers gain "   ! __exported", while class functions
      // stay unmarked, as the two checks below require.
      file.Save(path, true);

      string saved = File.ReadAllText(path);
      Assert.Contains(".head 3 +  Function: Greet   ! __exported" + Environment.NewLine, saved);
      Assert.Contains(".head 5 +  Function: Increment" + Environment.NewLine, saved);
      //** Team Developer runs on its own: wait up to five seconds for the .apd it writes.
      string exported = null;
      // Polls every 100 ms, up to 50 times, and stops early once the .apd holds exactly Greet;
      // Increment must not be listed.
      for (int i = 0; i < 50 && exported != "Greet" + Environment.NewLine; i++)
      {
        System.Threading.Thread.Sleep(100);
        exported = File.Exists(apd) ? File.ReadAllText(apd) : null;
      }
      Assert.Equal("Greet" + Environment.NewLine, exported);
    }

    [Fact]
    public void FailuresComeOutAsCSalException()
    {
      // The GUID-named directory does not exist, so writing fails with DirectoryNotFoundException,
      // which Save must wrap.
      string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "out.apl");
      CSalException saveError = Assert.Throws<CSalException>(() => new CSalFile().Save(path));
      Assert.Equal("CSalFile", saveError.SourceClass);
      Assert.Equal("Save", saveError.SourceFcn);
      Assert.IsType<DirectoryNotFoundException>(saveError.InnerException);

      // A null line makes AddLine throw NullReferenceException, which comes out wrapped with the
      // class and method names.
      CSalException lineError = Assert.Throws<CSalException>(() => new CSalFunction("F", null).AddLine(null, 0));
      Assert.Equal("CSalFunction", lineError.SourceClass);
      Assert.Equal("AddLine", lineError.SourceFcn);
      Assert.IsType<NullReferenceException>(lineError.InnerException);
    }
  }
}
