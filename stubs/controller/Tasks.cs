// The controller stand-in's tasks: those of the program it runs, read from its image's line table
// (currentLine: one "MODULE(task):STEP(step):LINE n->code" entry per code line). A running task
// goes on one line each tick (250 ms), from its last line back to its first, and stops with
// L_BREAK on a line that has a breakpoint. Commands: "get tasks", "set running|stop|step|lstep"
// with task handles (none: every task), "set breakpoint <line>" (as the table writes it, up to
// "->"), "get breakpoints", "clear breakpoints".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Controller
{
	public partial class Controller
	{
		class Task
		{
			public string Name, Handle, State = "RUNNING";
			public List<string> Lines = new List<string>();
			public int At;
		}

		List<Task> tasks = new List<Task>();
		List<string> breakpoints = new List<string>();
		Timer taskTimer;

		void loadTasks(string image)
		{
			tasks.Clear();
			string table = image.Split('\n').FirstOrDefault(l => l.Contains(" currentLine ")) ?? "";
			foreach (Match e in Regex.Matches(table, @"\{\s*\d+\s*,\s*""(((?:MODULE|FUNCTION|EVENT)\([^)+]+\))[^""]*?)->"))
			{
				Task task = tasks.FirstOrDefault(t => t.Name == e.Groups[2].Value);
				if (task == null)
					tasks.Add(task = new Task { Name = e.Groups[2].Value, Handle = string.Format("0x{0:X8}", 0x20001000 + tasks.Count * 0x100) });
				task.Lines.Add(e.Groups[1].Value);
			}
			if (taskTimer == null) taskTimer = new Timer(_ => { lock (this) tick(); }, null, 250, 250);
		}

		void tick()
		{
			foreach (Task t in tasks.Where(t => t.State == "RUNNING"))
			{
				t.At = (t.At + 1) % t.Lines.Count;
				if (breakpoints.Contains(t.Lines[t.At])) t.State = "L_BREAK";
			}
		}

		static string step(string line)
		{
			return Regex.Match(line, @"STEP\(([^)]*)\)").Groups[1].Value;
		}

		string taskCommand(string cmd)
		{
			Match m;
			if (cmd == "get tasks")
				return "  #  Type Handle     TFE  Step State Line WaitFor\r\n" + string.Join("\r\n", tasks.Select((t, i) => string.Format("#{0:D2} TASK {1} TFE {2}:{3} {4} {5} <{6} >{4}",
					i + 1, t.Handle, Regex.Match(t.Name, @"\((.*)\)").Groups[1].Value, step(t.Lines[t.At]).Length > 0 ? step(t.Lines[t.At]) : "-", t.State, t.At, t.Lines[t.At])));
			if (cmd == "get breakpoints") return string.Join("\r\n", breakpoints);
			if (cmd == "clear breakpoints")
			{
				breakpoints.Clear();
				return "SUCCESS: Breakpoints cleared";
			}
			if (cmd.StartsWith("set breakpoint "))
			{
				string line = cmd.Substring(15).Trim();
				if (!tasks.Any(t => t.Lines.Contains(line))) return "ERROR: No line " + line;
				breakpoints.Add(line);
				return "SUCCESS: Breakpoint set";
			}
			if (!(m = Regex.Match(cmd, @"^set (running|stop|step|lstep)((?: 0x[0-9A-F]{8})*)$")).Success) return null;
			if (running == null) return "ERROR: No program";
			string[] handles = m.Groups[2].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (Task t in tasks.Where(t => handles.Length == 0 || handles.Contains(t.Handle)))
			{
				switch (m.Groups[1].Value)
				{
					case "running": t.State = "RUNNING"; break;
					case "stop": t.State = "STOPPED"; break;
					case "lstep":
						t.At = (t.At + 1) % t.Lines.Count;
						t.State = "L_STEP";
						break;
					case "step":
						// on to the first line of the next step
						string from = step(t.Lines[t.At]);
						do t.At = (t.At + 1) % t.Lines.Count; while (step(t.Lines[t.At]) == from && t.At != 0);
						t.State = "S_STEP";
						break;
				}
			}
			return "SUCCESS: " + (handles.Length == 0 ? "All tasks" : string.Join(" ", handles)) + " " + m.Groups[1].Value;
		}
	}
}
