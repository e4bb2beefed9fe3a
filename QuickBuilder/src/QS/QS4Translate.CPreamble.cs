/*
 * Builds the controller's C source by copying two embedded templates, Preamble.c and then
 * Postamble.c, line by line into the caller's list, and inserting generated code after each
 * recognised marker line. While it runs, it writes .bin files holding each IPO's compiled block
 * words and parameter initializations. It also re-registers every symbol-table entry as a
 * controller debug symbol. Some state has to be filled in before a later step reads it: string and
 * read-only setup lines go into itable at the objects marker and are emitted last inside
 * process_INIT, and the symbol count and PDO size totals grow while earlier markers are handled
 * and are read by later markers.
 */
namespace QuickBuilder.QS
{
    using ActiproSoftware.SyntaxEditor;
    using CTExceptionProcessing;
    using QuickBuilder;
    using QuickBuilder.Project;
    using QuickBuilder.ProjectResources;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    public partial class QS4Translate
    {
        // Methods
        private void addGeneratedCCode(ControllerNode controller, string xlatBaseName, List<string> code)
        {
            // The preamble stream comes from the assembly's manifest resources, and the two
            // configuration lines below are added ahead of its first line. These two header lines
            // read the activeController field, while the CRC and EtherCAT checks further down read
            // the controller argument instead.
            StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.Resources.Preamble.c"));
            string optString = "";
            // An Optimization value of 1 or more adds the QB_RUNTIME define. A lower value adds an
            // empty line in its place, so the header is always two lines long.
            if ((int) activeController.Controller.Optimization >= 1)
            {
                optString = "#define QB_RUNTIME";
            }
            code.Add("#define CAPTURE_DEPTH\t\t\t\t\t\t" + activeController.Controller.CaptureDepth);
            code.Add(optString);
            while (!reader.EndOfStream)
            {
                // Each template line is copied through unchanged, including the marker lines
                // themselves, so generated text always appears directly after its marker.
                string line = reader.ReadLine();
                code.Add(line);
                if (line.StartsWith("//--QS4CDEFS--//"))
                {
                    // Only scalar resources whose type is not 'any' get accessor macros, and only
                    // the int, boolean, float32 and float64 cases produce output, so string
                    // resources get none. Each matching resource yields a read macro QS_<name> and
                    // a write macro QSW_<name>(x) that casts its argument to int, float or double.
                    // For example, an int named Speed in register 12 gives "#define
                    // QS_Speed\t(_I(NULL,12,0,0))".
                    foreach (string key in this.rtable.Keys)
                    {
                        QS2Resource varInfo = this.rtable[key];
                        if ((varInfo.storage == ResourceObjectNode.oArray.scalar) && (varInfo.type != ResourceObjectNode.oType.any))
                        {
                            switch (varInfo.type)
                            {
                                case ResourceObjectNode.oType.@int:
                                    code.Add("#define QS_" + varInfo.obj.FriendlyName + "\t(_I(NULL," + varInfo.QS2RegNum + ",0,0))");
                                    code.Add("#define QSW_" + varInfo.obj.FriendlyName + "(x)\t(_IW(NULL," + varInfo.QS2RegNum + ",0,0,(int)(x)))");
                                    break;

                                case ResourceObjectNode.oType.boolean:
                                    code.Add("#define QS_" + varInfo.obj.FriendlyName + "\t(_BR(NULL," + varInfo.QS2RegNum + ",0,0))");
                                    code.Add("#define QSW_" + varInfo.obj.FriendlyName + "(x)\t(_BW(NULL," + varInfo.QS2RegNum + ",0,0,(int)(x)))");
                                    break;

                                case ResourceObjectNode.oType.float32:
                                    code.Add("#define QS_" + varInfo.obj.FriendlyName + "\t(_F(NULL," + varInfo.QS2RegNum + ",0,0))");
                                    code.Add("#define QSW_" + varInfo.obj.FriendlyName + "(x)\t(_FW(NULL," + varInfo.QS2RegNum + ",0,0,(float)(x)))");
                                    break;

                                case ResourceObjectNode.oType.float64:
                                    code.Add("#define QS_" + varInfo.obj.FriendlyName + "\t(_D(NULL," + varInfo.QS2RegNum + ",0,0))");
                                    code.Add("#define QSW_" + varInfo.obj.FriendlyName + "(x)\t(_DW(NULL," + varInfo.QS2RegNum + ",0,0,(double)(x)))");
                                    break;
                            }
                        }
                    }
                }
                if (line.StartsWith("//--QS4TABLES--//"))
                {
                    // Each table is built as a string with a leading comma before every value, and
                    // Substring(1) then drops the first comma. For example, {1.5, 2} builds
                    // ",1.5,2" and emits "{ 1.5,2 }". An empty array gives an empty string, and
                    // Substring(1) throws on it, so every array here must hold at least one
                    // element.
                    string values = "";
                    for (int i = 0; i < this.aiScale.Length; i++)
                    {
                        values = values + "," + this.aiScale[i];
                    }
                    code.Add("double __aiScale[] = { " + values.Substring(1) + " };");
                    values = "";
                    for (int j = 0; j < this.aiOffset.Length; j++)
                    {
                        values = values + "," + this.aiOffset[j];
                    }
                    code.Add("double __aiOffset[] = { " + values.Substring(1) + " };");
                    values = "";
                    for (int k = 0; k < this.aiCT.Length; k++)
                    {
                        values = values + "," + this.aiCT[k];
                    }
                    code.Add("int __aiCT[] = { " + values.Substring(1) + " };");
                    values = "";
                    for (int m = 0; m < this.aiEtherCAT.Length; m++)
                    {
                        values = values + "," + this.aiEtherCAT[m];
                    }
                    code.Add("int __aiEtherCAT[] = { " + values.Substring(1) + " };");
                    values = "";
                    for (int n = 0; n < this.aiRS.Length; n++)
                    {
                        values = values + "," + this.aiRS[n];
                    }
                    code.Add("int __aiRS[] = { " + values.Substring(1) + " };");
                    values = "";
                    for (int o = 0; o < this.aoScale.Length; o++)
                    {
                        values = values + "," + this.aoScale[o];
                    }
                    code.Add("double __aoScale[] = { " + values.Substring(1) + " };");
                    values = "";
                    // The reciprocal table is built from aoScale, with zero entries kept as 0.0
                    // rather than divided. For example, {2.0, 0.0, 4.0} becomes {0.5, 0, 0.25}.
                    for (int p = 0; p < this.aoScale.Length; p++)
                    {
                        double scale = this.aoScale[p];
                        if (scale != 0.0)
                        {
                            scale = 1.0 / scale;
                        }
                        values = values + "," + scale;
                    }
                    code.Add("double __aoScaleI[] = { " + values.Substring(1) + " };");
                    values = "";
                    for (int r = 0; r < this.aoOffset.Length; r++)
                    {
                        values = values + "," + this.aoOffset[r];
                    }
                    code.Add("double __aoOffset[] = { " + values.Substring(1) + " };");
                    values = "";
                    for (int s = 0; s < this.aoEtherCAT.Length; s++)
                    {
                        values = values + "," + this.aoEtherCAT[s];
                    }
                    code.Add("double __aoEtherCAT[] = { " + values.Substring(1) + " };");
                    values = "";
                    // The aoCM values are emitted as a C short array, so they must fit that type
                    // once the C code is compiled.
                    for (int t = 0; t < this.aoCM.Length; t++)
                    {
                        values = values + "," + this.aoCM[t];
                    }
                    code.Add("short __aoCM[] = { " + values.Substring(1) + " };");
                }
                if (line.StartsWith("//--QS4IPM--//"))
                {
                    // axisIndex counts IPOs in enumeration order and names the AXIS block files.
                    // The parameter files further down are named from IPONumber instead, so the
                    // two numbering schemes only agree when IPONumber matches the enumeration
                    // position.
                    int axisIndex = 0;
                    // All existing .bin files in the xlatBaseName directory are deleted before new
                    // ones are written, so files left over from IPOs that no longer exist do not
                    // remain. xlatBaseName is used both as this search directory and as a plain
                    // string prefix for the file names created below.
                    string[] files = Directory.GetFiles(xlatBaseName, "*.bin");
                    foreach (string file in files)
                    {
                        File.Delete(file);
                    }
                    foreach (KeyValuePair<string, IPO> pair in this.ipos)
                    {
                        IPO ipo = pair.Value;
                        int blockIndex = 0;
                        // The axis number is 1-based and padded to two digits, so the first IPO
                        // becomes "01" and the tenth becomes "10".
                        string axisNumber = (axisIndex + 1).ToString();
                        axisNumber = axisNumber.PadLeft(2, '0');
                        foreach (KeyValuePair<string, List<QMQCStatement>> block in ipo.compiledSBs)
                        {
                            // Each compiled block becomes one C array and one .bin file. The array
                            // starts with a two-word length header, but the header words are
                            // written only to the C array and never to the file.
                            code.Add("unsigned short __ipm_" + ipo.FriendlyName + "_sb_" + block.Key + "_mopdata[] = { ");
                            StringBuilder mopData = new StringBuilder();
                            mopData.Append('\t');
                            uint wordCount = 0;
                            // The first pass only counts words, so that the length header can be
                            // written before the words themselves in the second pass.
                            foreach (QMQCStatement statement in block.Value)
                            {
                                QMOP ilist = statement.ilist;
                                foreach (MOP mop in ilist.ilist)
                                {
                                    wordCount += (uint) mop.bop.Length;
                                }
                            }
                            // The three added words are the fixed terminator words appended after
                            // the block data. For example, statements whose MOPs hold 10 words in
                            // total give 13, so the header reads 0x0,0xD.
                            wordCount += (uint) 3;
                            // The 32-bit count is split into a high 16-bit word and a low 16-bit
                            // word, in that order, so counts of 65536 or more still fit in two
                            // ushort entries.
                            ushort highWord = (ushort) (wordCount >> 0x10);
                            ushort lowWord = (ushort) (wordCount & 0xffff);
                            mopData.Append("0x" + highWord.ToString("X"));
                            mopData.Append(",0x" + lowWord.ToString("X"));
                            string blockNumber = blockIndex.ToString();
                            blockNumber = blockNumber.PadLeft(2, '0');
                            // For example, block index 0 keyed "Main" on the first IPO creates
                            // xlatBaseName + "AXIS01_MSB00_Main.bin".
                            Stream stream = File.Create(xlatBaseName + "AXIS" + axisNumber + "_MSB" + blockNumber + "_" + block.Key + ".bin");
                            BinaryWriter writer = new BinaryWriter(stream);
                            // The second pass writes every word twice: as hex text into the C
                            // array and as a little-endian ushort into the .bin file. Both outputs
                            // therefore hold the same sequence.
                            foreach (QMQCStatement statement in block.Value)
                            {
                                QMOP qmop = statement.ilist;
                                foreach (MOP mop in qmop.ilist)
                                {
                                    foreach (ushort word in mop.bop)
                                    {
                                        mopData.Append(",0x" + word.ToString("X"));
                                        writer.Write(word);
                                    }
                                }
                            }
                            // The same three terminator words are added to the C array and to the
                            // file, which keeps the two in step with the +3 in the length header.
                            mopData.Append(",0x401,0xFFFF,0x0000");
                            writer.Write((ushort) 0x401);
                            writer.Write((ushort) 0xffff);
                            writer.Write((ushort) 0);
                            writer.Flush();
                            writer.Close();
                            code.Add(mopData.ToString());
                            code.Add(" };");
                            blockIndex++;
                        }
                        // The per-IPO pointer array lists the block arrays in the same dictionary
                        // order used to emit them, and ends with NULL.
                        code.Add("unsigned short * __ipm_" + ipo.FriendlyName + "_sbdata[] = { ");
                        StringBuilder blockList = new StringBuilder();
                        blockList.Append('\t');
                        foreach (KeyValuePair<string, List<QMQCStatement>> block in ipo.compiledSBs)
                        {
                            blockList.Append("__ipm_" + ipo.FriendlyName + "_sb_" + block.Key + "_mopdata,");
                        }
                        blockList.Append("NULL");
                        code.Add(blockList.ToString());
                        code.Add(" };");
                        axisIndex++;
                    }
                    // Each entry combines IPONumber and IPOType with a bitwise OR. The entries
                    // follow the same enumeration order as __QS4IPMs below, so the two C arrays
                    // line up by index.
                    code.Add("int __QS4IPM_NUMBER[] = { ");
                    StringBuilder numbers = new StringBuilder();
                    foreach (KeyValuePair<string, IPO> pair in this.ipos)
                    {
                        IPO ipo = pair.Value;
                        numbers.Append((ipo.IPONumber | (int) ipo.IPOType) + ",");
                    }
                    // When there are no IPOs this adds an empty line followed by "0", so the C
                    // initializer still has one element.
                    code.Add(numbers.ToString());
                    if (numbers.Length == 0)
                    {
                        code.Add("0");
                    }
                    code.Add(" };");
                    // This array holds one pointer per IPO to its block-pointer array, and ends
                    // with NULL. With no IPOs it holds only NULL.
                    code.Add("unsigned short ** __QS4IPMs[] = { ");
                    StringBuilder ipmList = new StringBuilder();
                    ipmList.Append('\t');
                    foreach (KeyValuePair<string, IPO> pair in this.ipos)
                    {
                        IPO ipo = pair.Value;
                        ipmList.Append("__ipm_" + ipo.FriendlyName + "_sbdata,");
                    }
                    ipmList.Append("NULL");
                    code.Add(ipmList.ToString());
                    code.Add(" };");
                    foreach (KeyValuePair<string, IPO> pair in this.ipos)
                    {
                        IPO ipo = pair.Value;
                        StringBuilder paramData = new StringBuilder();
                        paramData.Append("IPMPARAM __ipm_" + ipo.FriendlyName + "_param[] = { ");
                        // Each IPO gets a C IPMPARAM array and a PARAM_AXISnn.bin file, with nn
                        // being IPONumber + 1 padded to two digits.
                        Dictionary<int, double> parameterInitializations = ipo.getParameterInitializations();
                        string paramAxis = (ipo.IPONumber + 1).ToString();
                        paramAxis = paramAxis.PadLeft(2, '0');
                        Stream output = File.Create(xlatBaseName + "PARAM_AXIS" + paramAxis + ".bin");
                        BinaryWriter paramWriter = new BinaryWriter(output);
                        foreach (KeyValuePair<int, double> entry in parameterInitializations)
                        {
                            // Entries with key 0x88 are left out of both the C array and the
                            // binary file.
                            if (entry.Key == 0x88)
                            {
                                continue;
                            }
                            paramData.Append("{" + entry.Key + "," + entry.Value + "},");
                            // The key is written as a 4-byte int. The double value is then passed
                            // through QSUnion and written as its two int halves, i2 first and then
                            // i1.
                            paramWriter.Write(entry.Key);
                            QSUnion union = new QSUnion();
                            union.i1 = union.i2 = 0;
                            union.d = entry.Value;
                            paramWriter.Write(union.i2);
                            paramWriter.Write(union.i1);
                        }
                        // Both outputs end with a terminator record: {0xffff,0} in C, and in the
                        // file an int 0xffff followed by a double 0.0.
                        paramData.Append("{0xffff,0} };");
                        paramWriter.Write(0xffff);
                        paramWriter.Write((double) 0.0);
                        code.Add(paramData.ToString());
                        paramWriter.Flush();
                        paramWriter.Close();
                    }
                    // Each entry points at the first element of that IPO's parameter array, in the
                    // same IPO order as the other tables, and the list ends with NULL.
                    code.Add("IPMPARAM* __QS4IPMPARAMS[] = { ");
                    StringBuilder paramList = new StringBuilder();
                    paramList.Append('\t');
                    foreach (KeyValuePair<string, IPO> pair in this.ipos)
                    {
                        IPO ipo = pair.Value;
                        paramList.Append("&__ipm_" + ipo.FriendlyName + "_param[0],");
                    }
                    paramList.Append("NULL");
                    code.Add(paramList.ToString());
                    code.Add(" };");
                }
            }
            // The postamble reader is opened only after the preamble has been fully copied, so the
            // postamble's lines follow all preamble output.
            reader.Close();
            using (StreamReader postReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.Resources.Postamble.c")))
            {
                // symbols is counted up while the symbol-table marker is handled and read later by
                // the QS4SYMBOLTABLEN marker. That marker must therefore come after the table in
                // the template, otherwise its define is 0.
                int symbols = 0;
                while (!postReader.EndOfStream)
                {
                    string line = postReader.ReadLine();
                    code.Add(line);
                    if (line.StartsWith("//--QS4TYPES--//"))
                    {
                        // Type declarations for all QS4 objects are emitted through a static call,
                        // independent of which objects exist.
                        IQS4Object.emitDeclarations(code);
                    }
                    if (line.StartsWith("//--QS4OBJECTS--//"))
                    {
                        // writeObjectDeclaration is called for every object twice: first with -1
                        // for each object, then again with a running 0-based index.
                        foreach (IQS4Object obj in this.QS4Objects.Values)
                        {
                            obj.writeObjectDeclaration(-1, code);
                        }
                        int index = 0;
                        foreach (IQS4Object obj in this.QS4Objects.Values)
                        {
                            obj.writeObjectDeclaration(index++, code);
                            // For XVar objects, setup statements are queued in itable: a strcpy
                            // for string values and a readOnly flag. They are emitted inside
                            // process_INIT at the end, so this marker must be handled before that
                            // point.
                            if (obj is XVar)
                            {
                                if (obj.typeForFlexProperty("value") == ResourceObjectNode.oType.@string)
                                {
                                    string value = obj.get_xVarValue();
                                    this.itable.Add("\tstrcpy(" + obj.FriendlyName + ".value,\"" + value + "\");");
                                }
                                if (obj.isReadOnly())
                                {
                                    this.itable.Add("\t" + obj.FriendlyName + ".readOnly = 1;");
                                }
                            }
                        }
                    }
                    if (line.StartsWith("//--QS4OBJECTSTABLE--//"))
                    {
                        int count = 0;
                        foreach (IQS4Object obj in this.QS4Objects.Values)
                        {
                            // The running count leaves the comma off the last entry. For example,
                            // three objects give "&a,", "&b,", "&c".
                            code.Add("&" + obj.FriendlyName + (((++count) == this.QS4Objects.Count) ? "" : ","));
                        }
                        // With no objects, a single NULL keeps the C initializer non-empty.
                        if (this.QS4Objects.Values.Count == 0)
                        {
                            code.Add("NULL");
                        }
                    }
                    if (line.StartsWith("//--QS4OBJECTSTYPES--//"))
                    {
                        int count = 0;
                        foreach (IQS4Object obj in this.QS4Objects.Values)
                        {
                            // The entries follow the same QS4Objects order as the object table, so
                            // type entries and object pointers line up by index.
                            code.Add("__QS4OBJ_" + obj.TypeName + obj.Suffix + (((++count) == this.QS4Objects.Count) ? "" : ","));
                        }
                        if (this.QS4Objects.Values.Count == 0)
                        {
                            // With no objects, a single -1 is emitted instead of NULL.
                            code.Add("-1");
                        }
                    }
                    if (line.StartsWith("//--QS4SYMBOLTABLE--//"))
                    {
                        // The main form's controller symbol list is cleared first, so
                        // addControllerDebugSymbol rebuilds it from the entries generated below.
                        QBMain.MainForm.controllerSymbols.Clear();
                        string symbol = "";
                        int flags = 0;
                        foreach (string key in this.rtable.Keys)
                        {
                            // flags and symbol are reset for each resource. A type with no case
                            // leaves symbol empty, so nothing is registered for it.
                            flags = 0;
                            symbol = "";
                            QS2Resource resource = this.rtable[key];
                            // Non-scalar resources get flag 0x8000 when their storage is a table
                            // and 0x10000 for any other non-scalar storage. These bits are ORed
                            // with the type code and 0x4000.
                            if (resource.storage != ResourceObjectNode.oArray.scalar)
                            {
                                if (resource.storage == ResourceObjectNode.oArray.table)
                                {
                                    flags = 0x8000;
                                }
                                else
                                {
                                    flags = 0x10000;
                                }
                            }
                            // The type code is 1 for int and boolean, 8 for float32, 0x10 for
                            // float64, and 4 for string and any. The same codes are used for
                            // object properties below, but there without the storage or 0x4000
                            // bits.
                            switch (resource.type)
                            {
                                case ResourceObjectNode.oType.@int:
                                case ResourceObjectNode.oType.boolean:
                                    code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { resource.QS2RegNum, 0, flags | 1 | 0x4000, key }));
                                    symbols++;
                                    break;

                                case ResourceObjectNode.oType.float32:
                                    code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { resource.QS2RegNum, 0, flags | 8 | 0x4000, key }));
                                    symbols++;
                                    break;

                                case ResourceObjectNode.oType.float64:
                                {
                                    // Float64 resources on analog inputs and outputs use a
                                    // different layout: -1 in the first column, the register
                                    // number in the second, and only the 0x10 code. Storage and
                                    // 0x4000 bits are left out.
                                    bool isAnalog = (resource.obj is AnalogInput) || (resource.obj is AnalogOutput);
                                    if (isAnalog)
                                    {
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { -1, resource.QS2RegNum, 0x10, key }));
                                    }
                                    else
                                    {
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { resource.QS2RegNum, 0, flags | 0x10 | 0x4000, key }));
                                    }
                                    symbols++;
                                    break;
                                }
                                case ResourceObjectNode.oType.@string:
                                case ResourceObjectNode.oType.any:
                                    code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { resource.QS2RegNum, 0, flags | 4 | 0x4000, key }));
                                    symbols++;
                                    break;
                            }
                            if (symbol.Length > 0)
                            {
                                this.addControllerDebugSymbol(symbol);
                            }
                        }
                        foreach (IQS4Object obj in this.QS4Objects.Values)
                        {
                            int propertyIndex = -1;
                            // propertyIndex starts at -1 and is incremented before use, so the
                            // first property gets index 0. All of an object's properties share its
                            // QS2RegisterOverride.
                            foreach (QS4Property property in obj.QS4Properties)
                            {
                                symbol = "";
                                propertyIndex++;
                                string name = obj.FriendlyName + "." + property.name;
                                ResourceObjectNode.oType? declaredType = property.type;
                                // A declared property type takes precedence. Without one, the type
                                // is looked up through typeForFlexProperty by property name.
                                ResourceObjectNode.oType propertyType = declaredType.HasValue ? declaredType.GetValueOrDefault() : obj.typeForFlexProperty(property.name);
                                switch (propertyType)
                                {
                                    case ResourceObjectNode.oType.@int:
                                    case ResourceObjectNode.oType.boolean:
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { obj.QS2RegisterOverride, propertyIndex, 1, name }));
                                        symbols++;
                                        break;

                                    case ResourceObjectNode.oType.float32:
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { obj.QS2RegisterOverride, propertyIndex, 8, name }));
                                        symbols++;
                                        break;

                                    case ResourceObjectNode.oType.float64:
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { obj.QS2RegisterOverride, propertyIndex, 0x10, name }));
                                        symbols++;
                                        break;

                                    case ResourceObjectNode.oType.@string:
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { obj.QS2RegisterOverride, propertyIndex, 4, name }));
                                        symbols++;
                                        break;
                                }
                                if (symbol.Length > 0)
                                {
                                    this.addControllerDebugSymbol(symbol);
                                }
                            }
                            // XVar objects get one more entry for their value, using property
                            // index 0 and a type looked up through typeForFlexProperty.
                            if (obj is XVar)
                            {
                                symbol = "";
                                propertyIndex = 0;
                                string valueName = obj.FriendlyName + ".value";
                                ResourceObjectNode.oType valueType = obj.typeForFlexProperty("value");
                                switch (valueType)
                                {
                                    case ResourceObjectNode.oType.@int:
                                    case ResourceObjectNode.oType.boolean:
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { obj.QS2RegisterOverride, propertyIndex, 1, valueName }));
                                        symbols++;
                                        break;

                                    case ResourceObjectNode.oType.float32:
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { obj.QS2RegisterOverride, propertyIndex, 8, valueName }));
                                        symbols++;
                                        break;

                                    case ResourceObjectNode.oType.float64:
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { obj.QS2RegisterOverride, propertyIndex, 0x10, valueName }));
                                        symbols++;
                                        break;

                                    case ResourceObjectNode.oType.@string:
                                        code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { obj.QS2RegisterOverride, propertyIndex, 4, valueName }));
                                        symbols++;
                                        break;
                                }
                                if (symbol.Length > 0)
                                {
                                    this.addControllerDebugSymbol(symbol);
                                }
                            }
                        }
                        foreach (KeyValuePair<string, IPO> pair in this.ipos)
                        {
                            IPO ipo = pair.Value;
                            // Each IPO variable produces two different rows. The C table row names
                            // the __IPMVAR_<controller>_<ipo>_<var> identifier, while the debug
                            // symbol registered with the controller uses a negative index. For
                            // example, the second variable in vars gets -2.
                            foreach (string varName in ipo.vars)
                            {
                                symbol = "";
                                string ipmVar = "__IPMVAR_" + this.controllerName + "_" + ipo.FriendlyName + "_" + varName;
                                code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { ipo.IPONumber | ((int) ipo.IPOType), ipmVar, 0x2010, ipo.FriendlyName + "." + varName }));
                                // The symbol string is reassigned here, so the registered debug
                                // symbol is not the same text that was added to the code.
                                symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { ipo.IPONumber | ((int) ipo.IPOType), -ipo.vars.IndexOf(varName) - 1, 0x2010, ipo.FriendlyName + "." + varName });
                                symbols++;
                                if (symbol.Length > 0)
                                {
                                    this.addControllerDebugSymbol(symbol);
                                }
                            }
                        }
                        foreach (KeyValuePair<string, IPO> pair in this.ipos)
                        {
                            IPO ipo = pair.Value;
                            // GlobalData rows for this IPO's runtime type are filtered by the
                            // IPO's QVVars list. Only listed names get an entry, using the row's
                            // vnum as the second column.
                            foreach (DataRow row in GlobalData.getRowsForType(ipo.GetType()))
                            {
                                symbol = "";
                                string name = Convert.ToString(row["vname"]);
                                string number = Convert.ToString(row["vnum"]);
                                if (ipo.QVVars.Contains(name))
                                {
                                    code.Add(symbol = string.Format("\t{{ {0}, {1}, {2}, \"{3}\" }},", new object[] { ipo.IPONumber | ((int) ipo.IPOType), number, 0x2010, ipo.FriendlyName + "." + name }));
                                    symbols++;
                                    if (symbol.Length > 0)
                                    {
                                        this.addControllerDebugSymbol(symbol);
                                    }
                                }
                            }
                        }
                        // An empty symbol table gets a single NULL so the C initializer stays
                        // non-empty.
                        if (symbols == 0)
                        {
                            code.Add("NULL");
                        }
                    }
                    if (line.StartsWith("//--QS4SYMBOLTABLEN--//"))
                    {
                        code.Add("#define\tQS4SYMBOLS\t" + symbols);
                    }
                    if (line.StartsWith("//--QS4SYMBOLTABLEGUID--//"))
                    {
                        // The CRC mode is compared by its string form. Only "unique" generates a
                        // fresh GUID on each build. Any other mode emits the same fixed string
                        // every time.
                        if (controller.Controller.CRCMode.ToString().Equals("unique"))
                        {
                            code.Add("const char* QS4SYMBOLGUID = \"" + System.Guid.NewGuid() + "\";");
                        }
                        else
                        {
                            code.Add("const char* QS4SYMBOLGUID = \"00000000-0000-0000-0000-000000000000\";");
                        }
                    }
                    // txt is reset for every template line, so each marker's value list starts
                    // empty.
                    string txt = "";
                    if (line.StartsWith("//--QS4ECATSLAVE_READ_DIN--//"))
                    {
                        // An empty list emits "0". Otherwise the values are emitted with ", "
                        // between them, followed by a trailing "0".
                        if (this.e_slave_read_DIN.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            // Values are listed, and bytes added to PDO_READ_TOTAL_SIZE, only in
                            // TwinCAT_Standalone mode. In other modes a non-empty list still emits
                            // just "0" and adds no size.
                            if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                            {
                                // Bits are rounded up to whole bytes. For example, 10 digital
                                // entries add 10 / 8 = 1 byte, plus 1 for the remaining 2 bits,
                                // giving 2 bytes.
                                PDO_READ_TOTAL_SIZE += this.e_slave_read_DIN.Count / 8; //bits to bytes
                                if (this.e_slave_read_DIN.Count % 8 != 0)
                                {
                                    PDO_READ_TOTAL_SIZE += 1;
                                }
                                for (int sit = 0; sit != this.e_slave_read_DIN.Count; sit++)
                                {
                                    txt += this.e_slave_read_DIN[sit] + ", ";
                                }
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_READ_DOUT--//"))
                    {
                        if (this.e_slave_read_DOUT.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                            {
                                PDO_READ_TOTAL_SIZE += this.e_slave_read_DOUT.Count / 8; //bits to bytes
                                if (this.e_slave_read_DOUT.Count % 8 != 0)
                                {
                                    PDO_READ_TOTAL_SIZE += 1;
                                }
                                for (int sit = 0; sit != this.e_slave_read_DOUT.Count; sit++)
                                {
                                    txt += this.e_slave_read_DOUT[sit] + ", ";
                                }
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_READ_AIN--//"))
                    {
                        if (this.e_slave_read_AIN.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                            {
                                // Each analog entry adds 4 bytes. For example, 3 entries add 12
                                // bytes.
                                PDO_READ_TOTAL_SIZE += this.e_slave_read_AIN.Count * 4; //float
                                for (int sit = 0; sit != this.e_slave_read_AIN.Count; sit++)
                                {
                                    txt += this.e_slave_read_AIN[sit] + ", ";
                                }
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_READ_AOUT--//"))
                    {
                        if (this.e_slave_read_AOUT.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                            {
                                PDO_READ_TOTAL_SIZE += this.e_slave_read_AOUT.Count * 4; //float
                                for (int sit = 0; sit != this.e_slave_read_AOUT.Count; sit++)
                                {
                                    txt += this.e_slave_read_AOUT[sit] + ", ";
                                }
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_READ_REG_INT--//"))
                    {
                        if (this.e_slave_read_REG_INT.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            // Register lists add their size and list their values whatever the
                            // EtherCAT mode: 4 bytes per int or float and 8 bytes per double.
                            PDO_READ_TOTAL_SIZE += this.e_slave_read_REG_INT.Count * 4;
                            for (int sit = 0; sit != this.e_slave_read_REG_INT.Count; sit++)
                            {
                                txt += this.e_slave_read_REG_INT[sit] + ", ";
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_READ_REG_FLOAT--//"))
                    {
                        if (this.e_slave_read_REG_FLOAT.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            PDO_READ_TOTAL_SIZE += this.e_slave_read_REG_FLOAT.Count * 4; //float
                            for (int sit = 0; sit != this.e_slave_read_REG_FLOAT.Count; sit++)
                            {
                                txt += this.e_slave_read_REG_FLOAT[sit] + ", ";
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_READ_REG_DOUBLE--//"))
                    {
                        if (this.e_slave_read_REG_DOUBLE.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            PDO_READ_TOTAL_SIZE += this.e_slave_read_REG_DOUBLE.Count * 8; //double
                            for (int sit = 0; sit != this.e_slave_read_REG_DOUBLE.Count; sit++)
                            {
                                txt += this.e_slave_read_REG_DOUBLE[sit] + ", ";
                            }
                            code.Add(txt + "0");
                        }
                    }


                    // The write lists follow the same pattern as the read lists, but add to
                    // PDO_WRITE_TOTAL_SIZE.
                    if (line.StartsWith("//--QS4ECATSLAVE_WRITE_DOUT--//"))
                    {
                        if (this.e_slave_write_DOUT.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                            {
                                PDO_WRITE_TOTAL_SIZE += this.e_slave_write_DOUT.Count / 8; //bits to bytes
                                if (this.e_slave_write_DOUT.Count % 8 != 0)
                                {
                                    PDO_WRITE_TOTAL_SIZE += 1;
                                }
                                for (int sit = 0; sit != this.e_slave_write_DOUT.Count; sit++)
                                {
                                    txt += this.e_slave_write_DOUT[sit] + ", ";
                                }
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_WRITE_AOUT--//"))
                    {
                        if (this.e_slave_write_AOUT.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                            {
                                PDO_WRITE_TOTAL_SIZE += this.e_slave_write_AOUT.Count * 4; //float
                                for (int sit = 0; sit != this.e_slave_write_AOUT.Count; sit++)
                                {
                                    txt += this.e_slave_write_AOUT[sit] + ", ";
                                }
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_WRITE_REG_INT--//"))
                    {
                        if (this.e_slave_write_REG_INT.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            PDO_WRITE_TOTAL_SIZE += this.e_slave_write_REG_INT.Count * 4;
                            for (int sit = 0; sit != this.e_slave_write_REG_INT.Count; sit++)
                            {
                                txt += this.e_slave_write_REG_INT[sit] + ", ";
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_WRITE_REG_FLOAT--//"))
                    {
                        if (this.e_slave_write_REG_FLOAT.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            PDO_WRITE_TOTAL_SIZE += this.e_slave_write_REG_FLOAT.Count * 4; //float
                            for (int sit = 0; sit != this.e_slave_write_REG_FLOAT.Count; sit++)
                            {
                                txt += this.e_slave_write_REG_FLOAT[sit] + ", ";
                            }
                            code.Add(txt + "0");
                        }
                    }
                    if (line.StartsWith("//--QS4ECATSLAVE_WRITE_REG_DOUBLE--//"))
                    {
                        if (this.e_slave_write_REG_DOUBLE.Count == 0)
                        {
                            code.Add("0");
                        }
                        else
                        {
                            PDO_WRITE_TOTAL_SIZE += this.e_slave_write_REG_DOUBLE.Count * 8; //double
                            for (int sit = 0; sit != this.e_slave_write_REG_DOUBLE.Count; sit++)
                            {
                                txt += this.e_slave_write_REG_DOUBLE[sit] + ", ";
                            }
                            code.Add(txt + "0");
                        }
                    }

                    // The totals defined here are the sums built up by the earlier slave markers
                    // plus their header sizes. This marker must therefore come after all the read
                    // and write lists in the template, and the PDO total fields must hold their
                    // intended starting values before this method runs.
                    if (line.StartsWith("//--QS4ECATSLAVE_PDO_SIZES--//"))
                    {
                        code.Add("#define _E_SLAVE_PDO_READ_HEADER_SIZE " + PDO_READ_HEADER_SIZE);
                        code.Add("#define _E_SLAVE_PDO_READ_TOTAL_SIZE " + (PDO_READ_TOTAL_SIZE + PDO_READ_HEADER_SIZE));

                        code.Add("#define _E_SLAVE_PDO_WRITE_HEADER_SIZE " + PDO_WRITE_HEADER_SIZE);
                        code.Add("#define _E_SLAVE_PDO_WRITE_TOTAL_SIZE " + (PDO_WRITE_TOTAL_SIZE + PDO_WRITE_HEADER_SIZE));
                    }
                }
                postReader.Close();
                // Forward declarations __F_0 to __F_(cunique-1) are emitted ahead of the dispatch
                // functions, with a blank line after them only when there is at least one.
                for (int i = 0; i < this.cunique; i++)
                {
                    code.Add("void __F_" + i + "(TASK *task);");
                }
                if (this.cunique > 0)
                {
                    code.Add("");
                }
                // checkForBreakpoints is emitted as a function that always returns FALSE, so the
                // stall check in process_ATABLE never returns early.
                code.Add("int checkForBreakpoints(STDVAL value, TASK *task) {");
                code.Add("\treturn FALSE;");
                code.Add("}");
                code.Add("");
                code.Add("void process_ATABLE(STDVAL value, TASK *task) {");
                code.Add("\tif (checkForBreakpoints(value, task)) { return; /* stall */ }");
                code.Add("\tswitch(value) {");
                // Case -1 calls process_INIT. Cases 0 to atable.Count-1 run the atable entry at
                // that index and then return.
                code.Add("\t\tcase -1: process_INIT(task); return;");
                for (int j = 0; j < this.atable.Count; j++)
                {
                    code.Add("\t\tcase " + j + ": " + this.atable[j] + "; return;");
                }
                code.Add("\t}");
                code.Add("}");
                code.Add("");
                code.Add("int process_CTABLE(STDVAL value, TASK *task) {");
                code.Add("\tswitch(value) {");
                for (int k = 0; k < this.ctable.Count; k++)
                {
                    // Each ctable entry is wrapped in braces under its index. process_CTABLE
                    // returns 0 whenever the entry text does not return a value itself.
                    code.Add("\t\tcase " + k + ": { " + this.ctable[k] + " }");
                }
                code.Add("\t}");
                code.Add("\treturn 0;");
                code.Add("}");
                code.Add("");
                code.Add("void process_INIT(TASK *task) {");
                for (int m = 0; m < this.itable.Count; m++)
                {
                    // process_INIT runs every itable entry in order, including the XVar setup
                    // lines queued during the objects marker, each after handleStepNameReWrite.
                    code.Add("\t{ " + this.handleStepNameReWrite(this.itable[m]) + " }");
                }
                code.Add("}");
            }
        }
    }
}
