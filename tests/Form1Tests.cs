using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share the X display's pointer and keyboard: none may run beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace auto_typer.Tests
{
	public class Form1Tests : IDisposable
	{
		private readonly Form1 form = new Form1();

		public Form1Tests()
		{
			Application.ThreadException += Rethrow;
			form.Show();
			Pump(() => false, 200);
		}

		public void Dispose()
		{
			form.Dispose();
			Application.ThreadException -= Rethrow;
		}

		private static void Rethrow(object sender, ThreadExceptionEventArgs e)
		{
			throw e.Exception;
		}

		// Lets the form's timers tick until the condition holds or the time is up.
		private static bool Pump(Func<bool> until, int milliseconds)
		{
			var clock = Stopwatch.StartNew();
			while (!until())
			{
				if (clock.ElapsedMilliseconds > milliseconds)
					return false;
				Application.DoEvents();
				Thread.Sleep(5);
			}
			return true;
		}

		private static string Run(string file, string arguments)
		{
			var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
			using (var process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		// Holds a key on the X display while Timer2 polls it, until the condition holds or the time is up.
		private static bool Hold(string key, Func<bool> until, int milliseconds)
		{
			Run("xdotool", "keydown " + key);
			try
			{
				return Pump(until, milliseconds);
			}
			finally
			{
				Run("xdotool", "keyup " + key);
				Thread.Sleep(100);
			}
		}

		private void Scroll(int value)
		{
			form.TrackBar1.Value = value;
			typeof(TrackBar).GetMethod("OnScroll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form.TrackBar1, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void ProgramStartsAndKeepsRunning()
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "auto_typer.exe");
			using (var program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
			{
				try
				{
					Assert.True(Pump(() => Run("xdotool", "search --name \"^Auto Clicker$\"").Trim().Length > 0, 15000));
					Thread.Sleep(1000);
					Assert.False(program.HasExited);
				}
				finally
				{
					if (!program.HasExited)
						program.Kill();
					program.WaitForExit();
				}
			}
		}

		[Fact]
		public void StartButtonStartsTimer1AndStopButtonStopsIt()
		{
			form.Button1.PerformClick();
			Assert.True(form.Timer1.Enabled);
			form.Button2.PerformClick();
			Assert.False(form.Timer1.Enabled);
		}

		[Fact]
		public void SliderSetsTheIntervalByItsTable()
		{
			Scroll(10);
			Assert.Equal(1, form.Timer1.Interval);
			Scroll(3);
			Assert.Equal(140, form.Timer1.Interval);
			Scroll(0);
			Assert.Equal(200, form.Timer1.Interval);
		}

		[Fact]
		public void Timer1ClicksAtThePointer()
		{
			Point stop = form.Button2.PointToScreen(new Point(form.Button2.Width / 2, form.Button2.Height / 2));
			Run("xdotool", "mousemove " + stop.X + " " + stop.Y);
			form.Button1.PerformClick();
			Assert.True(Pump(() => !form.Timer1.Enabled, 3000));
		}

		[Fact]
		public void HotkeysStartStopAndMoveTheSlider()
		{
			Run("xdotool", "mousemove 1000 700");
			Assert.True(Hold("F1", () => form.Timer1.Enabled, 3000));
			Assert.True(Hold("F2", () => !form.Timer1.Enabled, 3000));

			Assert.True(Hold("F3", () => form.TrackBar1.Value == 1, 3000));
			Assert.Equal(180, form.Timer1.Interval);
			form.TrackBar1.Value = 10;
			Hold("F3", () => false, 400);
			Assert.Equal(10, form.TrackBar1.Value);

			Assert.True(Hold("F4", () => form.TrackBar1.Value == 9, 3000));
			Assert.Equal(20, form.Timer1.Interval);
			form.TrackBar1.Value = 0;
			Hold("F4", () => false, 400);
			Assert.Equal(0, form.TrackBar1.Value);
		}
	}
}
