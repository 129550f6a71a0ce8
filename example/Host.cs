/*
 * Drives the launcher scene without a window: it builds the scene, echoes account events to
 * output, then runs frames while a background thread queues typed lines. Each line becomes pointer
 * events, a key press or a direct call on one of the scene's managers. Widgets are looked up among
 * visible objects by name or by shown text, and refused when the popup backdrop covers them. The
 * screen is rendered as text by walking the visible hierarchy, and lastScreen holds the last
 * printout so an unchanged screen is not repeated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Modules.FTPServices;
using Modules.UISystem;

/// <summary>
/// Plays Unity's part: runs the frames, takes typed commands and prints the screen as text.
/// </summary>
public class Host
{
	private readonly GameObject scene;
	private readonly TextWriter output;
	private string lastScreen = string.Empty;

	public Host(TextWriter output)
	{
		this.output = output;
		PlayerLoop.Clear();
		scene = LauncherScene.Build();
		BralalorUserManager accounts = BralalorUserManager.Instance;
		// The success handlers read the name and token from BralalorUser's static members, not
		// from the event argument r.
		accounts.OnLoginSuccessful.AddListener(r => output.WriteLine("[account] logged in as " + BralalorUser.Username + ", token " + BralalorUser.Token));
		accounts.OnLoginError.AddListener(r => output.WriteLine("[account] login failed: " + r.Error));
		accounts.OnRegisterSuccessful.AddListener(r => output.WriteLine("[account] registered " + BralalorUser.Username + ", token " + BralalorUser.Token));
		accounts.OnRegisterError.AddListener(r => output.WriteLine("[account] register failed: " + r.Error));
		accounts.OnLogout.AddListener(r => output.WriteLine("[account] logged out"));
	}

	/// <summary>
	/// Runs frames at about 30 a second, one typed command between frames, and prints the screen
	/// whenever it changes, at most four times a second, and before each command. End of input quits.
	/// </summary>
	public void Run(TextReader input)
	{
		var lines = new LineReader(input);
		var printed = Stopwatch.StartNew();
		// Clock time in seconds before which no command is taken; lines typed meanwhile stay
		// queued while frames keep running.
		double waitUntil = 0;
		var clock = Stopwatch.StartNew();
		while (true)
		{
			PlayerLoop.RunFrame();
			if (printed.ElapsedMilliseconds >= 250)
			{
				PrintIfChanged();
				printed.Restart();
			}
			if (clock.Elapsed.TotalSeconds >= waitUntil)
			{
				// False while no line has arrived yet, so frames simply continue.
				if (lines.TryTake(out string line))
				{
					// Printed before the command runs, so the screen it acted on is on record.
					PrintIfChanged();
					// The reader queues the null that ReadLine gives at end of input.
					if (line == null)
					{
						break;
					}
					// For example, "wait 1.5" read at 10.0 s sets 11.5, and the next command is
					// taken on the first frame after that.
					waitUntil = clock.Elapsed.TotalSeconds + Execute(line);
				}
			}
			// About 30 frames a second, plus the time the frame itself takes.
			Thread.Sleep(33);
		}
		PrintIfChanged();
		PlayerLoop.Quit();
	}

	/// <summary>
	/// Carries out one command; returns how many seconds to wait before the next one.
	/// </summary>
	public double Execute(string line)
	{
		// At most two parts, the command and the rest kept whole, so typed text can hold spaces.
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return 0;
		}
		string rest = words.Length > 1 ? words[1] : string.Empty;
		// Positional arguments of the ftp- and account- commands, e.g. "account-login user1 pass1"
		// gives [user1, pass1].
		string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "type":
				// Split once more so the text keeps its spaces; "type UserName" alone clears the
				// field.
				string[] nameAndText = rest.Split(' ', 2);
				GameObject typed = Reach(nameAndText[0]);
				InputField field = typed?.GetComponent<InputField>();
				if (field == null)
				{
					// A null from Reach was already reported, so NotFound is only for an object
					// without an InputField.
					return typed == null ? 0 : NotFound(nameAndText[0]);
				}
				// The field is clicked first, as a user would, before its text is set.
				ExecuteEvents.Execute(field.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
				field.text = nameAndText.Length > 1 ? nameAndText[1] : string.Empty;
				break;
			case "click":
			case "toggle":
				return Send(rest, ExecuteEvents.pointerClickHandler);
			case "hover":
				return Send(rest, ExecuteEvents.pointerEnterHandler);
			case "leave":
				return Send(rest, ExecuteEvents.pointerExitHandler);
			case "key":
				// Any key name other than "tab" sends Return.
				PlayerLoop.PressKey(rest == "tab" ? KeyCode.Tab : KeyCode.Return);
				break;
			case "wait":
				// Invariant culture, so "0.5" is half a second whatever the machine's locale; a
				// non-number throws FormatException.
				return double.Parse(rest, CultureInfo.InvariantCulture);
			case "show":
				// Storing the screen here keeps PrintIfChanged from printing it again.
				output.Write(lastScreen = Screen());
				break;
			case "ftp-download":
				string appId = args[0], folder = args[1], destination = args[2];
				DownloadManager.DownloadChecksum(folder, checksum => CoroutineManager.Instance.AddActions(() =>
					DownloadManager.instance.StartCoroutine(DownloadManager.DownloadByChecksum(appId, folder, destination, checksum))));
				break;
			case "ftp-check":
				DownloadManager.CheckServerIntegrety();
				break;
			case "account-login":
				BralalorUserManager.Instance.Login(args[0], args[1]);
				break;
			case "account-register":
				BralalorUserManager.Instance.Register(args[0], args[1], args[2]);
				break;
			case "account-logout":
				BralalorUserManager.Instance.Logout();
				break;
			default:
				output.WriteLine("unknown command: " + line);
				break;
		}
		return 0;
	}

	/// <summary>
	/// Sends the event to the nearest object, from the reached one upward, that handles T: "click
	/// Log in" finds the LogInLabel text by its text and climbs to its parent LogIn, whose Button
	/// takes the click.
	/// </summary>
	private double Send<T>(string name, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
	{
		GameObject target = Reach(name);
		if (target == null)
		{
			// Reach already printed why.
			return 0;
		}
		while (target != null && target.GetComponent<T>() == null)
		{
			target = target.transform.parent?.gameObject;
		}
		if (target == null)
		{
			return NotFound(name);
		}
		ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), function);
		return 0;
	}

	/// <summary>
	/// A visible object that the pointer reaches: none when the active backdrop covers it, that is
	/// when its branch under the backdrop's parent is drawn before the backdrop.
	/// </summary>
	private GameObject Reach(string name)
	{
		GameObject target = Find(name);
		if (target == null)
		{
			NotFound(name);
			return null;
		}
		// With no visible object of this name, nothing is treated as covered.
		Transform backdrop = Visible(scene.transform).FirstOrDefault(o => o.name == "UI_System_bck")?.transform;
		Transform branch = target.transform;
		// Climbs until branch is a sibling of the backdrop; a target outside the backdrop's parent
		// ends with null and is not blocked.
		while (backdrop != null && branch != null && branch.parent != backdrop.parent)
		{
			branch = branch.parent;
		}
		// If the backdrop is child 4 of Canvas and the target sits under child 2, the target is
		// drawn earlier and so is behind it.
		if (branch != null && backdrop != null && branch.GetSiblingIndex() < backdrop.GetSiblingIndex())
		{
			output.WriteLine(name + " is behind the popup");
			return null;
		}
		return target;
	}

	private double NotFound(string name)
	{
		output.WriteLine("nothing on the screen is called " + name);
		return 0;
	}

	/// <summary>
	/// A visible object by its name, else by the text it shows.
	/// </summary>
	public GameObject Find(string name)
	{
		// Listed once because it is searched twice; a name match anywhere wins over a text match,
		// and the first hit is in depth-first order.
		List<GameObject> visible = Visible(scene.transform).ToList();
		return visible.FirstOrDefault(o => o.name == name)
			?? visible.FirstOrDefault(o => o.GetComponent<Text>()?.text == name);
	}

	/// <summary>
	/// Depth-first, parent before children; an inactive or faded-out object is skipped with its
	/// whole subtree, so a faded parent also hides its children.
	/// </summary>
	private static IEnumerable<GameObject> Visible(Transform parent)
	{
		foreach (Transform child in Enumerable.Range(0, parent.childCount).Select(parent.GetChild))
		{
			CanvasGroup group = child.GetComponent<CanvasGroup>();
			if (!child.gameObject.activeInHierarchy || (group != null && group.alpha < 0.01f))
			{
				continue;
			}
			yield return child.gameObject;
			foreach (GameObject below in Visible(child))
			{
				yield return below;
			}
		}
	}

	/// <summary>
	/// The window size and every visible panel with its widgets' names, texts and states.
	/// </summary>
	public string Screen()
	{
		var text = new StringBuilder();
		text.AppendLine("=== window " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + " ===");
		foreach (GameObject shown in Visible(scene.transform))
		{
			// Objects with none of the described components give null and are left out.
			string line = Describe(shown);
			if (line != null)
			{
				text.AppendLine(line);
			}
		}
		return text.ToString();
	}

	private static string Describe(GameObject shown)
	{
		string name = shown.name;
		// The order of checks decides the label: panels become bracketed headings, but a
		// VideosTabs falls through and is listed by its Button.
		if (shown.GetComponent<CanvasInterface>() is CanvasInterface panel && !(panel is VideosTabs))
		{
			return "[" + name + "]";
		}
		if (shown.GetComponent<InputField>() is InputField field)
		{
			bool selected = EventSystem.current.currentSelectedGameObject == shown;
			return "  " + name + ": [" + field.text + "]" + (selected ? " (selected)" : string.Empty);
		}
		if (shown.GetComponent<Toggle>() is Toggle toggle)
		{
			return "  " + name + ": " + (toggle.isOn ? "[x]" : "[ ]");
		}
		if (shown.GetComponent<Button>() is Button button)
		{
			return "  " + name + ": button" + (button.interactable ? string.Empty : " (disabled)");
		}
		if (shown.GetComponent<Slider>() is Slider slider)
		{
			// For example, a value of 0.456 prints "bar 46%".
			return "  " + name + ": bar " + (slider.value * 100f).ToString("N0") + "%";
		}
		// An empty Text falls through to the Image check.
		if (shown.GetComponent<Text>() is Text label && label.text.Length > 0)
		{
			return "    " + name + ": \"" + label.text + "\"";
		}
		if (shown.GetComponent<Image>() is Image image)
		{
			return "    " + name + ": image" + (image.sprite == null ? string.Empty : " " + image.sprite.texture.width + "x" + image.sprite.texture.height);
		}
		return null;
	}

	/// <summary>
	/// Any change at all, even one character, reprints the whole screen.
	/// </summary>
	private void PrintIfChanged()
	{
		string screen = Screen();
		if (screen != lastScreen)
		{
			output.Write(screen);
			lastScreen = screen;
		}
	}

	/// <summary>
	/// Lines of standard input, read in the background; a null line is the end of input.
	/// </summary>
	private sealed class LineReader
	{
		/// <summary>
		/// Shared by the reader thread and the main loop; every access locks the queue itself.
		/// </summary>
		private readonly Queue<string> lines = new Queue<string>();

		public LineReader(TextReader input)
		{
			// A background thread, so a ReadLine still blocked does not keep the process alive
			// after Run returns.
			new Thread(() =>
			{
				string line;
				do
				{
					line = input.ReadLine();
					lock (lines)
					{
						lines.Enqueue(line);
					}
				} while (line != null);
			}) { IsBackground = true }.Start();
		}

		public bool TryTake(out string line)
		{
			lock (lines)
			{
				return lines.TryDequeue(out line);
			}
		}
	}
}
