/*
 * Stand-in for Qs2Native.dll, the legacy step-program compiler of the maker (a native library that
 * can't be had here), built as libQs2Native.so, which Mono loads for "Qs2Native.dll".
 *
 * int qscompiler(srcfile, config, logfile) compiles the step program qs2.txt into the byte code
 * qs2.dso, beside srcfile. The program is one item a line: "[nnnn]<tab>name" starts a step (a
 * label), lines of dashes and blank lines separate, everything else is an instruction:
 *   DONE | CANCEL OTHER TASKS | GOTO label | STORE value TO REG#r | IF REG#r<op>value GOTO label
 * (op one of = <> > < >= <=). The config (qs2-cfg.txt) names the registers ("registers first last")
 * and each instruction's opcode ("op WORD code"). The log lists each instruction with its address;
 * every problem (an unknown instruction, a bad operand, an undefined or repeated label, a register
 * out of range) is one line "Problem:  line n: ..." in qs2-erz.txt, and then no qs2.dso is written.
 * qs2.dso: "QS2", the instruction count (16 bits), then each instruction: its opcode byte and its
 * operands, little-endian: STORE value(32) register(16); GOTO address(16); IF op(8) register(16)
 * value(32) address(16). Returns the number of problems.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_ITEMS 65536

static char *lines[MAX_ITEMS];
static int lineNo[MAX_ITEMS];
static char *labels[MAX_ITEMS];
static int labelAddress[MAX_ITEMS];
static int nLabels;
static char opName[32][32];
static int opCode[32];
static int nOps;
static long firstRegister = 1, lastRegister = 65535;
static FILE *erz;
static char erzPath[4096];
static int problems;

static void problem(int line, const char *text, const char *arg)
{
	if (erz == NULL) erz = fopen(erzPath, "w");
	if (erz != NULL) fprintf(erz, "Problem:  line %d: %s%s\n", line, text, arg);
	problems++;
}

static int opcode(const char *word)
{
	int i;
	for (i = 0; i < nOps; i++)
		if (strcmp(opName[i], word) == 0) return opCode[i];
	return -1;
}

static int address(const char *label, int line)
{
	int i;
	for (i = 0; i < nLabels; i++)
		if (strcmp(labels[i], label) == 0) return labelAddress[i];
	problem(line, "undefined label ", label);
	return 0;
}

static int reg(long r, int line)
{
	if (r < firstRegister || r > lastRegister) problem(line, "register out of range", "");
	return (int)r;
}

static void put(unsigned char *code, int *n, long value, int bytes)
{
	int i;
	for (i = 0; i < bytes; i++) code[(*n)++] = (unsigned char)(value >> (8 * i));
}

static char *trim(char *s)
{
	char *e;
	while (*s == ' ' || *s == '\t') s++;
	e = s + strlen(s);
	while (e > s && (e[-1] == '\n' || e[-1] == '\r' || e[-1] == ' ' || e[-1] == '\t')) *--e = 0;
	return s;
}

int qscompiler(const char *srcfile, const char *config, const char *logfile)
{
	char buffer[4096], word[64], label[1024], cmp[3];
	static unsigned char code[MAX_ITEMS * 12];
	int n = 0, count = 0, nLines = 0, i, line = 0;
	long value, r;
	FILE *src, *cfg, *log, *dso;
	char *dir;

	nLabels = nOps = problems = 0;
	erz = NULL;
	strncpy(erzPath, srcfile, sizeof(erzPath) - 16);
	dir = strrchr(erzPath, '/');
	dir = dir == NULL ? erzPath : dir + 1;
	strcpy(dir, "qs2-erz.txt");
	remove(erzPath);

	cfg = fopen(config, "r");
	if (cfg != NULL)
	{
		while (fgets(buffer, sizeof(buffer), cfg) != NULL && nOps < 32)
		{
			if (sscanf(buffer, "registers %ld %ld", &firstRegister, &lastRegister) == 2) continue;
			if (sscanf(buffer, "op %31s %d", opName[nOps], &opCode[nOps]) == 2) nOps++;
		}
		fclose(cfg);
	}
	src = fopen(srcfile, "r");
	log = fopen(logfile, "w");
	if (src == NULL || nOps == 0)
	{
		problem(0, src == NULL ? "cannot read " : "no instructions in ", src == NULL ? srcfile : config);
		if (log != NULL) fclose(log);
		if (erz != NULL) fclose(erz);
		return problems;
	}
	/* pass 1: labels and instructions */
	while (fgets(buffer, sizeof(buffer), src) != NULL && nLines < MAX_ITEMS)
	{
		char *s = trim(buffer);
		line++;
		if (*s == 0 || strspn(s, "-") == strlen(s)) continue;
		if (*s == '[')
		{
			char *name = strchr(s, ']');
			name = trim(name == NULL ? s : name + 1);
			for (i = 0; i < nLabels; i++)
				if (strcmp(labels[i], name) == 0) problem(line, "label defined twice: ", name);
			labels[nLabels] = strdup(name);
			labelAddress[nLabels++] = count;
			continue;
		}
		lines[nLines] = strdup(s);
		lineNo[nLines++] = line;
		count++;
	}
	fclose(src);
	fprintf(log, "qs2 compiler: %s\n", srcfile);
	/* pass 2: code */
	for (i = 0; i < nLines; i++)
	{
		char *s = lines[i];
		int op;
		line = lineNo[i];
		fprintf(log, "%04d  %s\n", i, s);
		sscanf(s, "%63s", word);
		op = opcode(word);
		if (op < 0)
		{
			problem(line, "unknown instruction ", s);
			continue;
		}
		code[n++] = (unsigned char)op;
		if (strcmp(word, "STORE") == 0)
		{
			if (sscanf(s, "STORE %ld TO REG#%ld", &value, &r) != 2) problem(line, "bad operands: ", s);
			put(code, &n, value, 4);
			put(code, &n, reg(r, line), 2);
		}
		else if (strcmp(word, "GOTO") == 0)
		{
			if (sscanf(s, "GOTO %1023s", label) != 1) problem(line, "bad operands: ", s);
			put(code, &n, address(label, line), 2);
		}
		else if (strcmp(word, "IF") == 0)
		{
			static const char *ops[] = { "=", "<>", ">", "<", ">=", "<=" };
			int c;
			if (sscanf(s, "IF REG#%ld%2[=<>]%ld GOTO %1023s", &r, cmp, &value, label) != 4) problem(line, "bad operands: ", s);
			for (c = 0; c < 6 && strcmp(ops[c], cmp) != 0; c++);
			if (c == 6) problem(line, "bad comparison: ", s);
			put(code, &n, c + 1, 1);
			put(code, &n, reg(r, line), 2);
			put(code, &n, value, 4);
			put(code, &n, address(label, line), 2);
		}
	}
	fprintf(log, "%d instructions, %d labels, %d problems\n", nLines, nLabels, problems);
	fclose(log);
	for (i = 0; i < nLines; i++) free(lines[i]);
	for (i = 0; i < nLabels; i++) free(labels[i]);
	strcpy(dir, "qs2.dso");
	remove(erzPath);
	if (erz != NULL)
	{
		fclose(erz);
		return problems;
	}
	dso = fopen(erzPath, "wb");
	fwrite("QS2", 1, 3, dso);
	fputc(count & 0xff, dso);
	fputc(count >> 8, dso);
	fwrite(code, 1, n, dso);
	fclose(dso);
	return 0;
}
