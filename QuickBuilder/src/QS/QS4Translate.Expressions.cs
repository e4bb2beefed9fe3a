/*
 * Turns parsed QS4 expressions into C-style read/write calls and then tidies the generated step
 * code. rewriteExpr is the entry point for expressions: it strips marker characters, parses the
 * text, and hands the result to rewriteSubExpr. rewriteSubExpr replaces each marker-delimited
 * reference with a typed read call, using getArrayReference for index expressions and
 * getForcedType, getType and getCast for the type prefixes. rewriteParameter builds the matching
 * write target. The two optimize methods post-process the list of generated lines (one format uses
 * "// [" headers, the other "[" headers): they collapse fall-through and empty label steps, drop
 * text after step end markers, insert jumps, renumber steps into QS2Labels and rebuild the
 * project's step-name dictionary. All failures are reported to QS4ErrorDS with
 * translatingObject/translatingStatement, and the failing call returns an empty string.
 */
namespace QuickBuilder.QS
{
  using System;
  using System.Collections.Generic;
  using QuickBuilder.ProjectResources;
  using QuickBuilder.QS.QS4;
  using QuickBuilder.SFC;
  using QuickBuilder.Project;

  public partial class QS4Translate
  {
    /// <summary>
    /// Builds the write target for a resource as a prefix followed by an argument list of task,
    /// register number, two zero index slots and the value being written.
    /// </summary>
    private string rewriteParameter(QS2Resource resource, string taskVar, string rightHandSide, bool indirect)
    {
      string lefthand;

      // Example: taskVar "task", QS2RegNum 12, rightHandSide "x+1" gives "(task,12,0,0,x+1)"; an
      // int resource then becomes "_IW(task,12,0,0,x+1)".
      string right = "(" + taskVar + "," + resource.QS2RegNum + ",0,0," + rightHandSide + ")";

      ResourceObjectNode.oType resourceType = resource.type;

      // indirect is checked first, so it wins over the resource's own type and always yields the
      // "_AW" prefix.
      if (indirect)
        lefthand = "_AW" + right;
      else if (resourceType == ResourceObjectNode.oType.@int)
        lefthand = "_IW" + right;
      else if (resourceType == ResourceObjectNode.oType.@float64)
        lefthand = "_DW" + right;
      else if (resourceType == ResourceObjectNode.oType.@float32)
        lefthand = "_FW" + right;
      else if (resourceType == ResourceObjectNode.oType.@boolean)
        lefthand = "_BW" + right;
      else if (resourceType == ResourceObjectNode.oType.@string)
        lefthand = "_SW" + right;
      else
      {
        // Any other type, including "any", is reported here, and the caller receives an empty
        // string instead of a write target.
        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot handle data type: " + resourceType));
        return "";
      }

      return lefthand;
    }


    /// <summary>
    /// Parses one expression and wraps the rewritten result in a C cast for the target type, so a
    /// float64 target yields "(double)(...)". forcedToString comes from rewriteSubExpr and is false
    /// on every error path.
    /// </summary>
    private string rewriteExpr(IQS4Object obj, string expression, ResourceObjectNode.oType type, out bool forcedToString)
    {
      QuickBuilder.QS.QS4.Parser p = new Parser();

      bool isStr;
      // All three marker characters are removed before parsing. The parser's output is then what
      // rewriteSubExpr scans for nesting markers.
      string translated = p.ParseExpression(clean(expression), out isStr);

      // A string-valued expression is only accepted for a string target. This check runs before
      // the null check, so a type mismatch is reported even if the parse also failed.
      if (isStr && type != ResourceObjectNode.oType.@string)
      {
        if (obj==null)
          QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Type mismatch - not a string expression: " + type.ToString()));
        else
          QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Type mismatch - not a string expression: " + obj.ToString() + " is an '" + type.ToString() + "'"));

        forcedToString = false;
        return "";
      }

      // A null result from the parser means translation failed. The caller gets "" in that case,
      // just as it does for a type mismatch.
      if (translated == null)
      {
        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot translate expression"));
        forcedToString = false;
        return "";
      }
      else
        return getCast(type) + "(" + rewriteSubExpr(translated, "task", type, out forcedToString) + ")";
    }

    /// <summary>
    /// Maps an explicit type suffix to the type it forces. A null or unrecognised suffix keeps the
    /// given type, and both ".f" and ".f64" select float64.
    /// </summary>
    private static ResourceObjectNode.oType getForcedType(string suffix, ResourceObjectNode.oType type)
    {
      if (suffix == null) 
        return type;

      switch (suffix)
      {
        case ".s":
          return ResourceObjectNode.oType.@string;
        case ".i":
          return ResourceObjectNode.oType.@int;
        case ".f":
          return ResourceObjectNode.oType.@float64;
        case ".f64":
          return ResourceObjectNode.oType.@float64;
        case ".f32":
          return ResourceObjectNode.oType.@float32;
        case ".b":
          return ResourceObjectNode.oType.@boolean;
      }
      return type;
    }

    /// <summary>
    /// Chooses the read-macro prefix. A numeric or boolean resource decides by its own type; for
    /// example, a float32 resource gives "_F" even in an int expression.
    /// </summary>
    private string getType(ResourceObjectNode.oType resourceType, ResourceObjectNode.oType type)
    { // "resourceType" is the type of resource, "type" is what to convert it to

      switch (resourceType)
      {
        case ResourceObjectNode.oType.@int:
        case ResourceObjectNode.oType.@boolean:
          return "_I";

        case ResourceObjectNode.oType.@float64:
          return "_D";

        case ResourceObjectNode.oType.@float32:
          return "_F";

        // Only string and "any" resources look at the target type. With a string or "any" target
        // they fall through to the error below.
        case ResourceObjectNode.oType.@string:
        case ResourceObjectNode.oType.any:
          switch (type)
          {
            case ResourceObjectNode.oType.@int:
            case ResourceObjectNode.oType.@boolean:
              return "_I";

            case ResourceObjectNode.oType.@float64:
              return "_D";

            case ResourceObjectNode.oType.@float32:
              return "_F";
          }
          break;

        default:
          break;
      }

      // The message reports the target type, not the resource type, and the caller receives "".
      QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot handle data type: " + type));
      return "";
    }

    /// <summary>
    /// Returns the C cast prefix used by rewriteExpr. Boolean shares "(int)", and "any" or an
    /// unknown type gets no cast at all.
    /// </summary>
    private static string getCast(ResourceObjectNode.oType type)
    {
      switch (type)
      {
        case ResourceObjectNode.oType.@int:
        case ResourceObjectNode.oType.@boolean:
          return "(int)";

        case ResourceObjectNode.oType.@float64:
          return "(double)";

        case ResourceObjectNode.oType.@float32:
          return "(float)";

        case ResourceObjectNode.oType.@string:
          return "(char*)";

        case ResourceObjectNode.oType.any:
        default:
          return "";
      }
    }

    private string getArrayReference(string oldVariable, out string newVariable)
    {
      // The first marker opens the index. A matching closing marker is searched for from the next
      // character onward.
      int pos = oldVariable.IndexOf('\u2001');

      if (pos < 0)
      {
        newVariable = oldVariable;
        return null;
      }

      int end = pos + 1;
      int bcount = 0;

      // A marker directly preceded by '[' opens a nested index and raises the depth. Any other
      // marker closes one level, and the loop stops at the marker that closes depth zero. Running
      // off the end reports an error and returns null.
      while (true)
      {
        if (end >= oldVariable.Length)
        {
          QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Invalid syntax in statement or internal error in 'getArrayReference'"));
          newVariable = oldVariable;
          return null;
        }

        if (oldVariable[end].Equals('\u2001'))
        {
          if (oldVariable[end - 1].Equals('['))
          {
            bcount++;
            end++;
          }
          else
          {
            if (bcount == 0)
              break;

            bcount--;
            end++;
          }
        }
        else
          end++;
      }

      string left = oldVariable.Substring(0, pos);
      string right = oldVariable.Substring(end + 1);
      newVariable = left + right;


      string arrayString = oldVariable.Substring(pos + 1, end - pos - 1);

      bool x;
      // The index is rewritten recursively as an int expression. Its own forced-to-string flag is
      // ignored.
      return rewriteExpr(null, clean(arrayString), ResourceObjectNode.oType.@int, out x);
    }

    /// <summary>
    /// Removes every occurrence of the two nesting markers and the index marker, and returns the
    /// result.
    /// </summary>
    private static string clean(string uncleanString)
    {
      char[] markers = new char[] { 'က', 'ဂ', '\u2001' };

      foreach (char marker in markers)
      {
        while (true)
        {
          int pos = uncleanString.IndexOf(marker);
          if (pos < 0)
            break;

          uncleanString = uncleanString.Remove(pos, 1);
        }
      }

      return uncleanString;
    }


    /// <summary>
    /// Repeatedly finds the first nesting marker and the matching close marker. It replaces the
    /// variable between them with a typed access call, then recursively rewrites the text on both
    /// sides. forcedToString is set only by a ".s" suffix found at this level and is cleared by the
    /// string-function checks. The flags returned by the recursive calls are collected but never
    /// combined into it.
    /// </summary>
    private string rewriteSubExpr(string expression, string taskVar, ResourceObjectNode.oType type, out bool forcedToString)
    {
      forcedToString = false;

      while (true)
      {
        int pos = expression.IndexOf('က');   // start at first nested marker

        if (pos < 0)
          return expression;         // nothing more to convert...

        // look for matching right paren
        int end = pos + 1;              // skip the start of nested marker
        int count = 0;                  // we're in nested already

        string left, right, variable, storageVar, varCast;
        string qs2count, qs2index;
        bool cast, leftForced, rightForced;
        int bracket, dot;

        // The scan counts nested start markers so that the close marker matched is the one at the
        // same depth. Reaching the end without a match returns the expression unchanged after
        // reporting an error.
        while (true)
        {
          if (end >= expression.Length)
          {
            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Invalid syntax in statement or internal error in 'rewriteSubExpr'"));
            return expression;
          }

          if (expression[end].Equals('က'))
          {
            count++;
            end++;
          }
          else if (expression[end].Equals('ဂ'))
          {
            if (count == 0)
              break;

            count--;
            end++;
          }
          else
            end++;
        }

        // Because pos is the first start marker, left never contains one. The recursive calls on
        // left therefore return it unchanged, and only right can hold further references.
        left = expression.Substring(0, pos);
        right = expression.Substring(end + 1);
        variable = expression.Substring(pos + 1, end - pos - 1);

        // The first call extracts the count (first index) and the second extracts the index
        // (second index). The second can only be non-null if the first was, because without a
        // first marker the text has no marker left.
        qs2count = getArrayReference(variable, out variable);
        qs2index = getArrayReference(variable, out variable);

        // Any remaining bracket text is cut off. The bracket position is kept, because a positive
        // value later flags array access on an IPO system variable.
        bracket = variable.IndexOf('[');
        if (bracket >= 0)
          variable = variable.Substring(0, bracket);

        cast = false;
        // ".s" is stripped first and requests string conversion. A further suffix such as ".i"
        // left in front of it is also stripped below, and then fails the string-expression check.
        if (variable.EndsWith(".s"))
        {
          variable = variable.Substring(0, variable.Length - 2);
          cast = true;         // no change, but will convert it later
          forcedToString = true;
        }

        string suffix = null;

        // The four-character suffixes are tested separately. ".f32" and ".f64" do not end in ".f",
        // so the two branches never overlap.
        if (variable.EndsWith(".f") || variable.EndsWith(".i") || variable.EndsWith(".b"))
        {
          suffix = variable.Substring(variable.Length - 2);
          variable = variable.Substring(0, variable.Length - 2);
        }
        else if (variable.EndsWith(".f32") || variable.EndsWith(".f64"))
        {
          suffix = variable.Substring(variable.Length - 4);
          variable = variable.Substring(0, variable.Length - 4);
        }

        // Names that getQS4Object resolves are handled entirely here. processQS4Resource supplies
        // the rewritten name and its type.
        IQS4Object qs4Obj = getQS4Object(variable);
        if (qs4Obj != null)
        {
          ResourceObjectNode.oType varType;

          if (!processQS4Resource(qs4Obj, variable, out variable, out varType))
          {
            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Unknown or invalid resource/property: " + variable));
            return "";
          }

          string cast3;
          // In a string expression, the value is wrapped in an _SRQS4_ conversion chosen by its
          // type, with SSI as the last argument. Any other type falls back to the _S form; numeric
          // targets just parenthesise the name.
          if (type == ResourceObjectNode.oType.@string)
          {
            if (varType == ResourceObjectNode.oType.float64)
              cast3 = "_SRQS4_D(" + taskVar + "," + variable + "," + (SSI) + ")";
            else if (varType == ResourceObjectNode.oType.float32)
              cast3 = "_SRQS4_F(" + taskVar + "," + variable + "," + (SSI) + ")";
            else if (varType == ResourceObjectNode.oType.@int)
              cast3 = "_SRQS4_I(" + taskVar + "," + variable + "," + (SSI) + ")";
            else
              cast3 = "_SRQS4_S(" + taskVar + "," + variable + "," + (SSI) + ")";
          }
          else
            cast3 = "(" + variable + ")";

          // Rewriting both sides and continuing means the next iteration finds no marker left and
          // returns, unless a recursive call failed and returned "".
          expression = rewriteSubExpr(left, taskVar, type, out leftForced) + cast3 + rewriteSubExpr(right, taskVar, type, out rightForced);
          continue;
        }

        // look for a Macro
        bool isMacro = false;
        IPO ipo = null;
        string propertyOrVariable = null;

        // Text before the first dot is looked up as a macro name in ipos. Everything after that
        // dot is the property or variable name.
        if (variable.Contains("."))
        {
          dot = variable.IndexOf('.');

          string macro = variable.Substring(0, dot);
          if (ipos.ContainsKey(macro))
          {
            ipo = ipos[macro];
            propertyOrVariable = variable.Substring(dot + 1);

            // special case first: if this is an Axis IPO, then send back an int value of the IPO pointer rather than a pointer to the system vars
            if ((ipo is Axis || ipo is ECAT_Axis) && propertyOrVariable.Equals("Axis"))
            {
              // The replacement is just the IPO number, and both surrounding sides are rewritten
              // as int, whatever the requested type.
              var replacement = ipo.IPONumber.ToString();
              expression = rewriteSubExpr(left, taskVar, ResourceObjectNode.oType.@int, out leftForced) + replacement;
              expression = expression + rewriteSubExpr(right, taskVar, ResourceObjectNode.oType.@int, out rightForced);
              continue;
            }


            // Problems with IPO names are not reported immediately. The first occurrence of each
            // name is stored in the IPO's varsUsedInQS4 along with its error info, and later uses
            // of the same name add nothing.
            if (ipo.SystemVariables.Contains(propertyOrVariable))
            {
              if ((bracket > 0) && (!ipo.varsUsedInQS4.ContainsKey(propertyOrVariable)))
                ipo.varsUsedInQS4.Add(propertyOrVariable, new QS4ErrorInfo(translatingObject, translatingStatement, "Array access attempted on non-array property or variable: " + variable));
            }
            else
            {
              if (!ipo.varsUsedInQS4.ContainsKey(propertyOrVariable))
                ipo.varsUsedInQS4.Add(propertyOrVariable, new QS4ErrorInfo(translatingObject, translatingStatement, "Unknown or invalid resource/property: " + variable));
            }
            isMacro = true;
          }
        }

        // Outside macros the resource must already be defined; otherwise the whole result is "".
        if (!isMacro)
        {
          if (!isResourceDefined(variable))
          {
            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Unknown resource: " + variable));
            return "";
          }
        }

        ResourceObjectNode.oArray sarray = ResourceObjectNode.oArray.scalar;

        QS2Resource sR;
        if (isMacro)
        {
          // Macro values are always read through this fixed float64 scalar resource. Its QS2RegNum
          // becomes the register argument, so in numeric contexts getType yields "_D".
          sR = new QS2Resource(ResourceObjectNode.oType.@float64, ResourceObjectNode.oArray.scalar, 36822, "");  // a double type is retrieved - must be a system variable

          // The count slot carries the IPO number bitwise-ORed with the IPO type. The index slot
          // is either the position in SystemVariables or a symbolic name built from the
          // controller, the IPO's friendly name and the property.
          int qs2Index = ipo.IPONumber | ipo.IPOType;
          qs2count = qs2Index.ToString();

          if (ipo.SystemVariables.Contains(propertyOrVariable))
            qs2index = ipo.SystemVariables.IndexOf(propertyOrVariable).ToString();
          else
            qs2index = "__IPMVAR_" + controllerName + "_" + ipo.FriendlyName + "_" + propertyOrVariable;
        }
        else
        {
          // The storage shape is derived from which indexes were present. No index means scalar
          // with "0","0"; one index means vector with index "0"; two indexes means table. This
          // shape must equal the resource's declared storage.
          sR = getResourceForString(variable);

          if (qs2count == null) qs2count = "0"; else sarray = ResourceObjectNode.oArray.vector;
          if (qs2index == null) qs2index = "0"; else sarray = ResourceObjectNode.oArray.table;

          if (sarray != sR.storage)
          {
            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Storage access mismatch: " + variable + " is " + sR.storage));
            return "";
          }
        }


        string extra = "";
        // Constants get no read prefix. For numeric and boolean targets, any suffix overrides the
        // resource type when choosing the prefix; for example, a float64 resource written with
        // ".i" reads through "_I".
        if (sR.accessType == ResourceObjectNode.oAccessTypes.constant)
          varCast = "";
        else if ((type == ResourceObjectNode.oType.@int) && !cast)
          varCast = getType(getForcedType(suffix, sR.type), type);
        else if ((type == ResourceObjectNode.oType.@float64) && !cast)
          varCast = getType(getForcedType(suffix, sR.type), type);
        else if ((type == ResourceObjectNode.oType.@float32) && !cast)
          varCast = getType(getForcedType(suffix, sR.type), type);
        else if ((type == ResourceObjectNode.oType.@boolean) && !cast)
          varCast = getType(getForcedType(suffix, sR.type), type);
        else if ((type == ResourceObjectNode.oType.@string) || cast)
        {
          // A suffix cannot be combined with string output, whether that comes from the target
          // type or from ".s".
          if (suffix != null)
          {
            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot use '.s, .f, .b, or .i' in string expression"));
            return "";
          }
          varCast = "_SR";                                                  // need cast
          extra = "," + SSI;
        }
        else
        {
          QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot handle data type: " + type));
          return "";
        }

        // Example for a vector resource with register 12 and index i:
        // "(task,12,(int)(i),(int)(0))". String reads append ",SSI". Macros look the count up in
        // __axisMap and subtract one. A constant becomes just "(regnum)".
        if (sR.accessType == ResourceObjectNode.oAccessTypes.constant)
          storageVar = "(" + sR.QS2RegNum + ")";
        else if (isMacro)
          storageVar = "(" + taskVar + "," + sR.QS2RegNum + ",(int)(__axisMap[" + qs2count + "]-1),(int)(" + qs2index + ")" + extra + ")";
        else
          storageVar = "(" + taskVar + "," + sR.QS2RegNum + ",(int)(" + qs2count + "),(int)(" + qs2index + ")" + extra + ")";

        // string functions must not force a conversion to string
        if (left.Equals("____len("))
          forcedToString = false;

        // These resets compare the whole left text exactly, so they apply only when the function
        // call is all that precedes the reference.
        if (left.Equals("____compare("))
          forcedToString = false;

        if (left.Equals("STRFIND("))
          forcedToString = false;

        // For the listed string functions, everything to the right (the remaining arguments) is
        // rewritten as int. A STRLEFT length argument, for example, is therefore read with an int
        // prefix.
        ResourceObjectNode.oType typeLeft = type;
        ResourceObjectNode.oType typeRight = type;
        if (left.StartsWith("STRLEFT("))
          typeRight = ResourceObjectNode.oType.@int;
        if (left.StartsWith("STRRIGHT("))
          typeRight = ResourceObjectNode.oType.@int;
        if (left.StartsWith("STRMID("))
          typeRight = ResourceObjectNode.oType.@int;
        if (left.StartsWith("STRPADL("))
          typeRight = ResourceObjectNode.oType.@int;
        if (left.StartsWith("STRPADR("))
          typeRight = ResourceObjectNode.oType.@int;

        // A digital input whose ActiveState is false is inverted and masked to one bit, so a raw 1
        // reads as 0 and a raw 0 reads as 1.
        if (sR.obj is DigitalInput)
        {
          if (sR.obj.ActiveState)
            expression = rewriteSubExpr(left, taskVar, typeLeft, out leftForced) + varCast + storageVar + rewriteSubExpr(right, taskVar, typeRight, out rightForced);
          else
            expression = rewriteSubExpr(left, taskVar, typeLeft, out leftForced) + "(~" + varCast + storageVar + " & 0x00000001)" + rewriteSubExpr(right, taskVar, typeRight, out rightForced);
        }
        else
          expression = rewriteSubExpr(left, taskVar, typeLeft, out leftForced) + varCast + storageVar + rewriteSubExpr(right, taskVar, typeRight, out rightForced);
      }
    }

    /// <summary>
    /// Post-processes generated lines in the "// [" header format. Each step header holds a newline
    /// followed by the label and one trailing character. The method works through several rewrite
    /// phases that each restart from the top after every change, then numbers the steps into
    /// QS2Labels and rebuilds QBProject.Instance.QS2StepDictionary.
    /// </summary>
    private void optimizeQS2TranslationExtended(List<string>QS2code, LorsaLia.IProgressCallback callback)
    {
      // The callback is optional. Every progress call is guarded, so passing null only skips
      // reporting.
      if (callback != null)
      {
        callback.StepTo(0);
        callback.SetRange(0, QS2code.Count);
      }

      int optimizationPosition = 0;
      bool optimized = true;

      // first phase - look for unjumped steps (steps that simply fall through) and fix
      while (optimized)
      {
        optimized = false;

        // start optimization at beginning
        if (callback != null)
          callback.SetText("Optimizing...");

        // The last entry is never examined as a header, because a match needs the lines after it.
        for (int i = optimizationPosition; i < QS2code.Count - 1; i++)
        {
          if (callback != null)
            callback.StepGreater(i);

          string line = QS2code[i];


          // The header's first line is skipped; only labels starting with "_" are candidates for
          // merging.
          if (line.StartsWith("// ["))
          {
            line = line.Substring(line.IndexOf("\n") + 1);

            if (line.StartsWith("_"))
            {
              // we may have a fall-through...
              if (i + 4 < QS2code.Count)
              {
                // A fall-through step here is exactly five entries: the header, then at offset
                // four a "\t\t// GOTO" line. The jump target is the text after "goto " minus its
                // final character.
                string jmp = QS2code[i + 4];

                if (jmp.StartsWith("\t\t// GOTO"))
                {
                  jmp = jmp.Substring(jmp.IndexOf("goto ") + 5);
                  jmp = jmp.Substring(0, jmp.Length-1);
                  // The five entries are removed, and every reference to the label is redirected
                  // to the jump target through renameLabel. The label's final character is dropped
                  // first so it matches the target form.
                  QS2code.RemoveRange(i, 5);

                  line = line.Substring(0, line.Length-1);

                  if (callback != null)
                    callback.SetText("Optimizing (P1) step: " + line);

                  renameLabel(QS2code, line, jmp, this.activeController);
                  optimized = true;
                  optimizationPosition = 0;
                  // Scanning restarts from the first line after each change, because removal
                  // shifts all later indexes.
                  break;
                }
              }
            }
          }
        }
      }

      // second phase - look for recursive labels and remove
      optimizationPosition = 0;
      optimized = true;
      while (optimized)
      {
        optimized = false;

        // start optimization at beginning
        if (callback != null)
          callback.SetText("Optimizing...");

        for (int i = optimizationPosition; i < QS2code.Count - 1; i++)
        {
          if (callback != null)
            callback.StepGreater(i);

          string line = QS2code[i];

          if (line.StartsWith("// ["))
          {
            line = line.Substring(line.IndexOf("\n") + 1);

            if (line.StartsWith("_"))
            {
              // we may have a redundant label...
              if (i + 4 < QS2code.Count)
              {
                if (callback != null)
                  callback.SetText("Optimizing (P2) step: " + line);

                // An underscore label whose entry four lines on is another header is an empty
                // step. Its four entries are removed.
                string jmp = QS2code[i + 4];

                if (jmp.StartsWith("// ["))
                {
                  QS2code.RemoveRange(i, 4);
                  optimized = true;
                  optimizationPosition = 0;
                  break;
                }
              }
            }
          }
        }
      }

      // third phase - look for step end markers and put them in the right place
      optimizationPosition = 0;
      optimized = true;

      if (callback != null)
        callback.SetText("Optimizing...");

      while (optimized)
      {
        optimized = false;
        bool terminate = false;

        // terminate is set after a "\t\tstepDone" line and cleared by the next header. Any line in
        // between is deleted one at a time, with a restart after each deletion.
        for (int i = optimizationPosition; i < QS2code.Count; i++)
        {
          if (callback != null)
            callback.StepGreater(i);

          string line = QS2code[i];

          if (line.StartsWith("// ["))
            terminate = false;  // found new step
          else if (line.Contains("\t\tstepDone"))
            terminate = true;    // found end of step w/ existing marker
          else if (terminate)  // found end of step w/ text after end of step...
          {
            QS2code.RemoveRange(i, 1);
            optimized = true;
            optimizationPosition = 0;
            break;
          }
        }
      }

      // fourth phase - look for a jump followed by a step - if one is found then replace with a GOTO
      optimizationPosition = 3;
      optimized = true;

      if (callback != null)
        callback.SetText("Optimizing...");

      while (optimized)
      {
        optimized = false;

        // The scan starts at 3 because it compares each line with the one three entries earlier.
        for (int i = optimizationPosition; i < QS2code.Count; i++)
        {
          if (callback != null)
            callback.StepGreater(i);

          string line0 = QS2code[i - 3];
          string line1 = QS2code[i];

          // Two headers three entries apart means the earlier step has no jump. A goto to the
          // later label is inserted in front of it, which moves that header down one place so the
          // same pair no longer matches.
          if (line0.StartsWith("// [") && line1.StartsWith("// ["))
          {
            string label = line1.Substring(line1.IndexOf("\n") + 1);
            label = label.Substring(0, label.Length - 1);

            if (callback != null)
              callback.SetText("Optimizing GOTO: " + label);

            QS2code.Insert(i, "\t\tgoto " + label + ";");

            optimized = true;
            optimizationPosition = 3;
            break;
          }
        }
      }

      // A header third from the end marks a final step that still lacks an end marker, so one is
      // appended.
      if (QS2code[QS2code.Count - 3].StartsWith("// ["))
        QS2code.Add("\t\tstepDone(task);");

      // fifth phase - assign numbers to steps, update labels
      QS2Labels.Clear();
      // Renumbering rewrites each header as "// [nnnn]\r\n" followed by the header text from index
      // 11 onward, the length of that same prefix. Step 7, for example, becomes "// [0007]\r\n".
      // After the loop, stepNumber is one past the last number used.
      int stepNumber = 1;
      if (callback != null)
      {
        callback.StepTo(0);
        callback.SetText("Final optimize...");
      }

      for (int i = 0; i < QS2code.Count; i++)
      {
        if (callback != null)
          callback.StepGreater(i);

        string step = QS2code[i];

        if (step.StartsWith("// ["))
        {
          string label = step.Substring(step.IndexOf("\n") + 1);
          label = label.Substring(0, label.Length - 1);

          QS2Labels[label] = stepNumber;
          QS2code[i] = String.Format("// [{0:0000}]\r\n", stepNumber++) + step.Substring(11);
        }
      }

      // produce build tree
      QBProject.Instance.QS2StepDictionary = new SerializableDictionary<int, string>();
      // Each step number is mapped to the display name of the owning object. Numbers between two
      // labelled steps inherit the previous name.
      int lastStep = 1;
      string lastName = null;

      if (callback != null)
      {
        callback.StepTo(0);
        callback.SetText("Building dictionary...");
        callback.SetRange(0, QS2Labels.Count + 1);
      }
      int step2 = 0;

      foreach (var step in QS2Labels)
      {
        if (callback != null)
          callback.StepTo(step2++);

        // Labels with no entry in otable add nothing to the dictionary.
        if (otable.TryGetValue(step.Key, out SFCBase o))
        {
          if (o is TFE)
          {

            string type = "?";

            // The kind is taken from the runtime type name; a type not listed here keeps "?".
            switch (o.GetType().Name)
            {
              case "SFCModule":
                type = ((o as SFCModule).StartingStep) ? "Start Task" : "Task";
                break;
              case "SFCFunction":
                type = "Function";
                break;
              case "SFCEvent":
                type = "Event";
                break;
            }

            QBProject.Instance.QS2StepDictionary[step.Value] = o.FullName + " (" + type + ")";
            // Example: labels at steps 1 (A) and 4 (B). Step 1 gets A and lastStep becomes 2. Then
            // step 4 gets B, and steps 2 and 3 are filled with A. If no earlier name exists, the
            // gap takes this entry's own name.
            for (int i = lastStep; i < step.Value; i++)
            {
              if (lastName == null)
                QBProject.Instance.QS2StepDictionary[i] = QBProject.Instance.QS2StepDictionary[step.Value];
              else
                QBProject.Instance.QS2StepDictionary[i] = lastName;
            }
            lastStep = step.Value + 1;

            lastName = QBProject.Instance.QS2StepDictionary[step.Value];
          }
          else
          {
            // Objects other than TFE are labelled with their runtime type name minus its first
            // three characters.
            QBProject.Instance.QS2StepDictionary[step.Value] = o.FullName + " (" + o.GetType().Name.Substring(3) + ")";
            for (int i = lastStep; i < step.Value; i++)
            {
              if (lastName == null)
                QBProject.Instance.QS2StepDictionary[i] = QBProject.Instance.QS2StepDictionary[step.Value];
              else
                QBProject.Instance.QS2StepDictionary[i] = lastName;
            }
            lastStep = step.Value + 1;
            lastName = QBProject.Instance.QS2StepDictionary[step.Value];
          }

        }
      }

      // When a start step is set, its name overwrites entries 1 and 2 regardless of what was
      // filled there.
      if (startStep != null)
        QBProject.Instance.QS2StepDictionary[1] = QBProject.Instance.QS2StepDictionary[2] = startStep.FullName + " (Start Task)";


      // The fill runs up to and including stepNumber, one past the last assigned step, using the
      // last name seen; that is null if no label matched.
      for (int i = lastStep; i <= stepNumber; i++)
        QBProject.Instance.QS2StepDictionary[i] = lastName;
    }

    /// <summary>
    /// Does the same phases as the extended optimizer, but on the "[nnnn]\tlabel" line format. Here
    /// the label follows the first tab and keeps its last character, jumps are "\t\tGOTO target"
    /// lines and the step end marker is "\t\tDONE".
    /// </summary>
    private void optimizeQS2Translation(List<string> QS2code, LorsaLia.IProgressCallback callback)
    {
      if (callback != null)
      {
        callback.StepTo(0);
        callback.SetRange(0, QS2code.Count);
      }

      int optimizationPosition = 0;
      bool optimized = true;

      // first phase - look for unjumped steps (steps that simply fall through) and fix
      while (optimized)
      {
        optimized = false;

        // start optimization at beginning

        if (callback != null)
          callback.SetText("Optimizing...");

        for (int i = optimizationPosition; i < QS2code.Count - 1; i++)
        {
          if (callback != null)
            callback.StepGreater(i);

          string line = QS2code[i];


          if (line.StartsWith("["))
          {
            line = line.Substring(line.IndexOf("\t") + 1);

            if (line.StartsWith("_"))
            {
              // we may have a fall-through...
              if (i + 3 < QS2code.Count)
              {
                // In this format a fall-through step is four entries, with the GOTO at offset
                // three. Its target is everything after the first space.
                string line2 = QS2code[i + 3];

                if (line2.StartsWith("\t\tGOTO"))
                {
                  line2 = line2.Substring(line2.IndexOf(" ") + 1);
                  QS2code.RemoveRange(i, 4);

                  if (callback != null)
                    callback.SetText("Optimizing (P1) step: "+line);

                  renameLabel(QS2code, line, line2, this.activeController);

                  optimized = true;
                  optimizationPosition = 0;
                  break;
                }
              }
            }
          }
        }
      }

      // second phase - look for recursive labels and remove
      optimizationPosition = 0;
      optimized = true;
      while (optimized)
      {
        optimized = false;

        // start optimization at beginning
        if (callback != null)
          callback.SetText("Optimizing...");

        for (int i = optimizationPosition; i < QS2code.Count - 1; i++)
        {
          if (callback != null)
            callback.StepGreater(i);

          string line = QS2code[i];

          if (line.StartsWith("["))
          {
            line = line.Substring(line.IndexOf("\t") + 1);

            if (line.StartsWith("_"))
            {
              // we may have a redundant label...
              if (i + 3 < QS2code.Count)
              {
                if (callback != null)
                  callback.SetText("Optimizing (P2) step: " + line);

                string line2 = QS2code[i + 3];

                if (line2.StartsWith("["))
                {
                  // An empty underscore step here is three entries, the header at offset three
                  // belonging to the next step.
                  QS2code.RemoveRange(i, 3);
                  optimized = true;
                  optimizationPosition = 0;
                  break;
                }
              }
            }
          }
        }
      }

      // third phase - look for step end markers and put them in the right place
      optimizationPosition = 0;
      optimized = true;

      if (callback != null)
        callback.SetText("Optimizing...");

      while (optimized)
      {
        optimized = false;
        bool terminate = false;

        for (int i = optimizationPosition; i < QS2code.Count; i++)
        {
          if (callback != null)
            callback.StepGreater(i);

          string line = QS2code[i];

          // Text following a "\t\tDONE" line inside the same step is deleted line by line,
          // restarting each time.
          if (line.StartsWith("["))
            terminate = false;  // found new step
          else if (line.Contains("\t\tDONE"))
            terminate = true;    // found end of step w/ existing marker
          else if (terminate)  // found end of step w/ text after end of step...
          {
            QS2code.RemoveRange(i, 1);
            optimized = true;
            optimizationPosition = 0;
            break;
          }
        }
      }

      // fourth phase - look for a jump followed by a step - if one is found then replace with a GOTO
      optimizationPosition = 3;
      optimized = true;

      if (callback != null)
        callback.SetText("Optimizing...");

      while (optimized)
      {
        optimized = false;

        for (int i = optimizationPosition; i < QS2code.Count; i++)
        {
          if (callback != null)
            callback.StepGreater(i);

          string line0 = QS2code[i - 3];
          string line1 = QS2code[i];

          if (line0.StartsWith("[") && line1.StartsWith("["))
          {
            string label = line1.Substring(line1.IndexOf("\t") + 1);

            if (callback != null)
              callback.SetText("Optimizing GOTO: " + label);

            // The inserted jump has no trailing semicolon, matching the GOTO lines that phase one
            // recognises.
            QS2code.Insert(i, "\t\tGOTO " + label);

            optimized = true;
            optimizationPosition = 3;
            break;
          }
        }
      }

      // A final step whose header is third from the end gets a closing DONE line.
      if (QS2code[QS2code.Count - 3].StartsWith("["))
        QS2code.Add("\t\tDONE");


      // fifth phase - assign numbers to steps, update labels
      QS2Labels.Clear();
      int stepNumber = 1;
      if (callback != null)
      {
        callback.StepTo(0);
        callback.SetText("Final optimize...");
      }

      for (int i = 0; i < QS2code.Count; i++)
      {
        if (callback != null)
          callback.StepGreater(i);

        string step = QS2code[i];

        if (step.StartsWith("["))
        {
          string label = step.Substring(step.IndexOf("\t") + 1);
          QS2Labels[label] = stepNumber;
          // The header prefix is six characters, "[" plus four digits plus "]". Step 12, for
          // example, becomes "[0012]" followed by the tab and label.
          QS2code[i] = String.Format("[{0:0000}]", stepNumber++) + step.Substring(6);
        }
      }

      // produce build tree
      QBProject.Instance.QS2StepDictionary = new SerializableDictionary<int, string>();
      int lastStep = 1;
      string lastName = null;

      if (callback != null)
      {
        callback.StepTo(0);
        callback.SetText("Building dictionary...");
        callback.SetRange(0, QS2Labels.Count + 1);
      }
      int labelCounter = 0;

      foreach (var entry in QS2Labels)
      {
        if (callback != null)
          callback.StepTo(labelCounter++);

        SFCBase o;
        // Labels not found in otable are skipped.
        if (!otable.TryGetValue(entry.Key, out o))
          continue;

        string kind;
        if (o is TFE)
        {
          kind = "?";

          switch (o.GetType().Name)
          {
            case "SFCModule":
              kind = ((o as SFCModule).StartingStep) ? "Start Task" : "Task";
              break;
            case "SFCFunction":
              kind = "Function";
              break;
            case "SFCEvent":
              kind = "Event";
              break;
          }
        }
        else
          kind = o.GetType().Name.Substring(3);

        QBProject.Instance.QS2StepDictionary[entry.Value] = o.FullName + " (" + kind + ")";

        // Gap steps take the previous name, or this entry's own name when none came before. This
        // matches the extended optimizer's two-branch loop.
        string fill = lastName ?? QBProject.Instance.QS2StepDictionary[entry.Value];
        for (int i = lastStep; i < entry.Value; i++)
          QBProject.Instance.QS2StepDictionary[i] = fill;

        lastStep = entry.Value + 1;
        lastName = QBProject.Instance.QS2StepDictionary[entry.Value];
      }

      // Entries 1 and 2 are forced to the start task name whenever a start step exists.
      if (startStep != null)
        QBProject.Instance.QS2StepDictionary[1] = QBProject.Instance.QS2StepDictionary[2] = startStep.FullName + " (Start Task)";


      // The remaining step numbers, through stepNumber inclusive, repeat the last name seen.
      for (int i = lastStep; i <= stepNumber; i++)
        QBProject.Instance.QS2StepDictionary[i] = lastName;
    }
  }
}
