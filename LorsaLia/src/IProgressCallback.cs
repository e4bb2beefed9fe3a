using System;

namespace LorsaLia
{
	/// <summary>
	/// What a long job tells its progress display; safe to call from any thread.
	/// </summary>
	public interface IProgressCallback
	{
		void Begin();
		void Begin(int minimum, int maximum);
		void SetRange(int minimum, int maximum);
		void SetText(string text);
		void StepTo(int value);
		void StepGreater(int value);
		void End();
		bool IsAborting { get; }
	}
}
