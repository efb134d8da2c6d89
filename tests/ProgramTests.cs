/*
 * Drives the program's windows with xdotool and reads their state back with xdotool, xprop and
 * xwininfo, while the test thread pumps its own message loop so that forms it creates stay
 * responsive. Each test checks what the user sees: the strip's parked geometry and opacity, hover
 * and click switching, and the tray Exit. The later tests call private members through reflection
 * to check the rules behind that behaviour. Every form a test creates is recorded in forms and
 * disposed afterwards, and every wait goes through pumpUntil with a deadline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Screen_Edge_Task_Switcher.Tests
{
	/// <summary>
	/// The program's jobs on the stand-in desktop (stubs/desktop sets DISPLAY), then the rules they
	/// rest on. Windows A and B are forms of this process; the pointer is moved with xdotool.
	/// </summary>
	public class ProgramTests : IDisposable
	{
		private static readonly Rectangle area = Screen.PrimaryScreen.WorkingArea;
		private readonly List<Form> forms = new List<Form>();

		public ProgramTests(){
			// Every test starts with the pointer at this fixed point, which is also where
			// hoverAndClick moves it to park the strip.
			xdotool("mousemove 640 400");
		}
		public void Dispose(){
			foreach(Form form in forms)
				form.Dispose();
			// The condition never holds, so this only pumps messages for 300 ms, letting the
			// disposed windows finish closing before the next test.
			pumpUntil(() => false, 300);
		}

		[Fact]
		public void startParksTheStripAtTheFreeEdge(){
			// The assembly path is quoted so that a path containing spaces reaches mono as one
			// argument.
			Process program = Process.Start("mono", "\"" + typeof(formHidden).Assembly.Location + "\"");
			try {
				Assert.True(pumpUntil(() => search("Switch Window") != "", 15000), "no strip");
				// The strip is shown by its own constructor before formHidden places it: let that settle.
				System.Threading.Thread.Sleep(1000);
				// Expected parked geometry for the top edge: with a working area at 0,0 sized
				// 1280x800 this is X=20, Y=-1, WIDTH=1240 and a height of at least 2.
				Assert.Contains($"X={area.Left + 20}\nY={area.Top - 1}\nWIDTH={area.Width - 40}\nHEIGHT={Math.Max(2, SystemInformation.MinimumWindowSize.Height)}\n",
					xdotool($"getwindowgeometry --shell {xid("Switch Window")}"));
				// X11 stores window opacity as a fraction of uint.MaxValue, so an opacity of 0.01
				// appears as that scaled integer.
				Assert.Contains("= " + (uint)(0.01 * uint.MaxValue), xprop("Switch Window", "_NET_WM_WINDOW_OPACITY"));
			} finally {
				program.Kill();
				program.WaitForExit();
			}
		}

		[Fact]
		public void hoverSlidesTheStripInAndShowsTheNextWindow(){
			openWindow("Window B");
			openWindow("Window A");
			activate("Window A");
			formSwitchWindow strip = newStrip(position.Top);
			xdotool($"mousemove {area.Left + 100} {area.Top}");
			// On hover the strip must reach opacity 0.5 and sit flush with the working area's top.
			Assert.True(pumpUntil(() => strip.Opacity == 0.5 && strip.Top == area.Top), "hovered: " + strip.Bounds);
			Assert.Equal("Window B", label(strip));
			xdotool("mousemove 640 400");
			// Once the pointer leaves, the strip must return to 0.01 opacity, one pixel above the
			// top edge.
			Assert.True(pumpUntil(() => strip.Opacity == 0.01 && strip.Top == area.Top - 1), "left: " + strip.Bounds);
		}

		[Fact]
		public void clickBringsTheNextWindowToTheFrontAndBackRestoringAMinimizedOne(){
			openWindow("Window B");
			openWindow("Window A");
			activate("Window A");
			formSwitchWindow strip = newStrip(position.Top);
			hoverAndClick(strip);
			Assert.True(pumpUntil(() => activeTitle() == "Window B"), "in front: " + activeTitle());
			hoverAndClick(strip);
			Assert.True(pumpUntil(() => activeTitle() == "Window A"), "in front: " + activeTitle());
			// A minimized target must come back from the Iconic state as well as become active.
			xdotool($"windowminimize --sync {xid("Window B")}");
			hoverAndClick(strip);
			Assert.True(pumpUntil(() => activeTitle() == "Window B" && !xprop("Window B", "WM_STATE").Contains("Iconic")), "in front: " + activeTitle());
		}

		[Fact]
		public void edgeTimerRereadsTheNextTitleWhileThePointerRestsOnTheEdge(){
			Form windowB = openWindow("Window B");
			openWindow("Window A");
			activate("Window A");
			runProgram(program => {
				formSwitchWindow strip = (formSwitchWindow)member(program, "switchWindow");
				xdotool($"mousemove {area.Left + 100} {area.Top}");
				Assert.True(pumpUntil(() => label(strip) == "Window B"), "label: " + label(strip));
				// Renaming after the first read shows the timer fetching the title again; the 2000
				// dots make the title long enough that the label is expected to hold only its
				// first 1023 characters.
				windowB.Text = "Window B renamed" + new string('.', 2000);
				Assert.True(pumpUntil(() => label(strip) == windowB.Text.Substring(0, 1023)), "label: " + label(strip).Length);
			});
		}

		[Fact]
		public void exitInTheTrayMenuEndsTheProgram(){
			// An empty scenario only tests that Exit disposes the program.
			formHidden program = runProgram(started => {});
			Assert.True(program.IsDisposed);
		}

		[Theory]
		[InlineData(position.Top)]
		[InlineData(position.Right)]
		[InlineData(position.Bottom)]
		[InlineData(position.Left)]
		public void eachEdgeParksTheStripWithItsOwnArrowAndSlidesItIn(position edge){
			formSwitchWindow strip = newStrip(edge);
			// Both arrays are indexed by (int)edge, so their order Top, Right, Bottom, Left must
			// match the position enum's numeric values.
			Rectangle parked = new[] {
				new Rectangle(area.Left + 20, area.Top - 1, area.Width - 40, 2),
				new Rectangle(area.Right - 1, area.Top + 18, 18, area.Height - 18),
				new Rectangle(area.Left, area.Bottom - 1, area.Width, 18),
				new Rectangle(area.Left - 1, area.Top + 18, 2, area.Height - 18) }[(int)edge];
			Assert.Equal(parked, strip.Bounds);
			string[] arrows = { "picArrowTop", "picArrowRight", "picArrowBottom", "picArrowLeft" };
			// Exactly one arrow, the one named after the edge, may be visible.
			Assert.Equal(new[] { "picArrow" + edge }, arrows.Where(name => ((PictureBox)member(strip, name)).Visible));
			PictureBox arrow = (PictureBox)member(strip, "picArrow" + edge);
			// The arrow is centred in the strip; for a top strip 1240 wide and 2 high with a 16x16
			// arrow this is (612, -7).
			Assert.Equal(new Point(parked.Width / 2 - arrow.Width / 2, parked.Height / 2 - arrow.Height / 2), arrow.Location);

			// mouseEnter is called only after the strip is mapped, so that it works on a real
			// window.
			Assert.True(pumpUntil(() => search("Switch Window") != ""), "strip not mapped");
			member(strip, "mouseEnter", strip, EventArgs.Empty);
			Rectangle slidIn = strip.Bounds;
			// After sliding in, the strip's outer side lines up with the same side of the working
			// area.
			Assert.Equal(new[] { area.Top, area.Right, area.Bottom, area.Left }[(int)edge], new[] { slidIn.Top, slidIn.Right, slidIn.Bottom, slidIn.Left }[(int)edge]);
		}

		[Fact]
		public void theNextWindowSkipsInvisibleOwnedAndToolWindowsAndWrapsToTheFirst(){
			formSwitchWindow strip = newStrip(position.Top);
			// With no window to switch to, hover shows no title and a click switches to none.
			member(strip, "mouseEnter", strip, EventArgs.Empty);
			Assert.Equal("", label(strip));
			member(strip, "click", strip, EventArgs.Empty);

			openWindow("Window B");
			Form windowA = openWindow("Window A");
			openWindow("Owned by A", windowA);
			openWindow("Owned by the strip", strip);
			openWindow("Hidden");
			// A listed window that is not visible: its frame is unmapped behind the window manager's back.
			string frame = Regex.Match(run("xwininfo", $"-tree -id {xid("Hidden")}"), "Parent window id: (0x[0-9a-f]+)").Groups[1].Value;
			xdotool($"windowunmap --sync {frame}");
			activate("Window A");

			// Setting the field by hand fixes which window counts as active before the list is
			// built.
			member(strip, "currentlyActiveWindow", xid("Window A"));
			ArrayList windows = (ArrayList)member(strip, "getTaskList");
			Assert.Equal(new[] { "Owned by the strip", "Window A", "Window B" }, windows.Cast<uint>().Select(handle => xdotool($"getwindowname {handle}")));
			// Window A is at index 1, so the next window is index 2, Window B.
			Assert.Equal(2, member(strip, "tabTo"));

			member(strip, "currentlyActiveWindow", xid("Window B"));
			member(strip, "getTaskList");
			// With Window B at the last index 2, the next index wraps to 0.
			Assert.Equal(0, member(strip, "tabTo"));
		}

		/// <summary>
		/// Runs the program's own start (formHidden's constructor, which holds the message loop) on
		/// an instance the test can reach, runs the scenario inside that loop, then chooses Exit in
		/// the tray menu; fails if Exit does not end the loop.
		/// </summary>
		private static formHidden runProgram(Action<formHidden> scenario){
			// An uninitialized instance gives the timers a reference to the program before its
			// constructor runs.
			formHidden program = (formHidden)FormatterServices.GetUninitializedObject(typeof(formHidden));
			Exception failure = null;
			// Starts true and is cleared only by the deadline timer.
			bool exitEndedTheLoop = true;
			// Both are WinForms timers, so they tick inside the message loop that the constructor
			// starts on this thread.
			Timer start = new Timer { Interval = 100 }, deadline = new Timer { Interval = 30000 };
			start.Tick += (sender, e) => {
				start.Stop();
				NotifyIcon trayIcon = (NotifyIcon)member(program, "notifyIcon");
				try {
					scenario(program);
				} catch(Exception exception) {
					failure = exception;
				} finally {
					// Single throws unless the menu holds exactly one E&xit item.
					trayIcon.ContextMenu.MenuItems.Cast<MenuItem>().Single(item => item.Text == "E&xit").PerformClick();
					// Under Mono the tray icon is not in the form's container, so Exit leaves it.
					trayIcon.Dispose();
				}
			};
			deadline.Tick += (sender, e) => {
				exitEndedTheLoop = false;
				// Ends the loop after 30 s so that a broken Exit fails the test instead of hanging
				// it.
				Application.ExitThread();
			};
			start.Start();
			deadline.Start();
			// Blocks until the constructor's message loop ends.
			typeof(formHidden).GetConstructor(Type.EmptyTypes).Invoke(program, null);
			deadline.Dispose();
			if(failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
			Assert.True(exitEndedTheLoop, "Exit did not end the message loop");
			return program;
		}
		/// <summary>The strip as formHidden creates it.</summary>
		private formSwitchWindow newStrip(position edge){
			// Each strip is recorded in forms so that Dispose closes it.
			formSwitchWindow strip = new formSwitchWindow();
			forms.Add(strip);
			strip.setTitle("Switch Window");
			strip.setText("Switch Window", "");
			strip.setPosition(edge);
			return strip;
		}
		private Form openWindow(string title, Form owner = null){
			Form window = new Form { Text = title, Owner = owner, StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(300, 200, 400, 200) };
			forms.Add(window);
			window.Show();
			Assert.True(pumpUntil(() => search(title) != ""), "not mapped: " + title);
			return window;
		}
		private static void activate(string title){
			xdotool($"windowactivate --sync {xid(title)}");
			Assert.True(pumpUntil(() => activeTitle() == title), "not active: " + title);
		}
		private static void hoverAndClick(formSwitchWindow strip){
			xdotool("mousemove 640 400");
			Assert.True(pumpUntil(() => strip.Opacity == 0.01), "not parked");
			xdotool($"mousemove {area.Left + 100} {area.Top}");
			Assert.True(pumpUntil(() => strip.Opacity == 0.5), "not hovered");
			xdotool("click 1");
		}
		private static string label(formSwitch strip){
			return ((Label)member(strip, "labelValue")).Text;
		}
		/// <summary>Reads a private field, setting it first when a value is given, or calls a private method.</summary>
		private static object member(object target, string name, params object[] arguments){
			// Walks up the base types so that members declared on formSwitch, such as labelValue,
			// are found from a formSwitchWindow; at each level a field is looked up before a
			// method.
			for(Type type = target.GetType(); type != null; type = type.BaseType){
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if(field != null){
					if(arguments.Length > 0)
						field.SetValue(target, arguments[0]);
					return field.GetValue(target);
				}
				MethodInfo method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if(method != null)
					return method.Invoke(target, arguments);
			}
			// No type in the chain declares a private instance member with this name.
			throw new MissingMemberException(target.GetType().Name, name);
		}
		/// <summary>Pumps this thread's messages until the condition holds or the time is up.</summary>
		private static bool pumpUntil(Func<bool> condition, int milliseconds = 5000){
			Stopwatch watch = Stopwatch.StartNew();
			// The condition is checked before the clock, so a condition that already holds returns
			// true even after the time is up.
			while(!condition()){
				if(watch.ElapsedMilliseconds > milliseconds)
					return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			return true;
		}
		private static string search(string title){
			// ^ and $ make the name match exactly; when no window matches, the trimmed output is
			// empty.
			return xdotool($"search --name \"^{title}$\"");
		}
		private static uint xid(string title){
			// Parsing needs exactly one match: an empty result or several newline-separated ids
			// throw.
			return uint.Parse(search(title));
		}
		private static string activeTitle(){
			return xdotool("getactivewindow getwindowname");
		}
		private static string xprop(string title, string property){
			return run("xprop", $"-id {xid(title)} {property}");
		}
		private static string xdotool(string arguments){
			return run("xdotool", arguments);
		}
		private static string run(string file, string arguments){
			// Only standard output is returned, trimmed, so a single-line result compares directly
			// with expected text.
			ProcessStartInfo start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			using(Process process = Process.Start(start)){
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output.Trim();
			}
		}
	}
}
