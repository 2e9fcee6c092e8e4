/*
 * Builds an outline in memory (a documented file with one include, a global function Greet, and a
 * class cCounter holding one instance variable and one function), then writes it all in one
 * CSalFile.Save call.
 */
using SalCDK;

namespace Example
{
  //** Builds a small outline and saves it to the path given as the first argument; a second argument "dynalib" saves it as a dynalib.
  class Program
  {
    static void Main(string[] args)
    {
      CSalFile file = new CSalFile();
      file.AddDocumentation("SalCDK example outline");
      file.AddFileInclude("qckttip.apl");

      // The second constructor argument is the return variable: its type is written under the
      // function's Returns section, as "Number: " is for nTotal in the tests.
      CSalFunction greet = new CSalFunction("Greet", new CSalVariable("sGreeting", SalDataType.String, false));
      greet.AddDescription("Returns a greeting for sName.");
      greet.AddParameter(new CSalVariable("sName", SalDataType.String, false));
      // The number is the nesting depth: level 1 writes Return 'Hello' one .head level deeper, as
      // a child of the If line, and the level-0 Return after it is back beside the If.
      greet.AddLine("If sName = ''", 0);
      greet.AddLine("Return 'Hello'", 1);
      greet.AddLine("Return 'Hello, ' || sName", 0);
      file.AddFunction(greet);

      CSalClass counter = new CSalClass("cCounter");
      counter.AddDescription("Counts calls.");
      counter.AddLocalVariable(new CSalVariable("nCount", SalDataType.Number, false));
      CSalFunction increment = new CSalFunction("Increment", new CSalVariable("nCount", SalDataType.Number, false));
      increment.AddLine("Set nCount = nCount + 1", 0);
      increment.AddLine("Return nCount", 0);
      counter.AddFunction(increment);
      file.AddClass(counter);

      file.Save(args[0], args.Length > 1 && args[1] == "dynalib");
    }
  }
}
