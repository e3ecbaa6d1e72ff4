// The host: plays Unity's part for the scripts. It starts at Main, runs frames, takes typed
// commands and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
	/// <summary>
	/// Host drives the Engine from text commands. Start must run once before Execute, since Execute
	/// taps, presses keys and reads objects in whatever scene Engine holds.
	/// </summary>
	public static class Host
	{
		public const string Usage = "Commands: click X Y | hold X Y | key W|A|S|D|Space | fire | call NAME[#N] [COMPONENT.]METHOD [ARG] | type NAME [TEXT] | wait SECONDS | look | quit";

		/// <summary>Starts afresh at Main, Unity's first scene, with its own data folder and seed.</summary>
		public static void Start(string dataFolder, int seed)
		{
			// Engine is reset before anything else, so each start begins with the given data
			// folder and seed. The scenes are registered before LoadScene asks for Main by name.
			Engine.Reset(dataFolder, seed);
			Scenes.Register();
			Engine.LoadScene("Main");
			// The first frame runs before any input, as in Unity.
			Engine.Step();
		}

		/// <summary>Runs one command; returns what it prints, if anything.</summary>
		public static string Execute(string line)
		{
			// Repeated spaces do not make empty tokens. A blank line gives no tokens and returns
			// null without running a frame.
			string[] t = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (t.Length == 0)
				return null;
			// A command with missing tokens or unreadable numbers, keys or arguments throws one of
			// the exception types filtered below. Execute turns that into a message that repeats
			// the line and the usage. Any other exception still propagates.
			try
			{
				// A held tap is let go before the next command; OnMouseUp follows in the next frame.
				Engine.Release();
				switch (t[0])
				{
					case "click":
						// The coordinates are parsed by Number, and the tap takes effect in the
						// single frame run after the switch.
						Engine.Tap(Number(t[1]), Number(t[2]));
						break;
					case "hold":
						Engine.Hold(Number(t[1]), Number(t[2]));
						break;
					case "key":
						// The key name is matched without regard to case, so "key space" and "key
						// Space" both work. An unknown name makes Enum.Parse throw
						// ArgumentException, which the filter below catches.
						Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), t[1], true));
						break;
					case "fire":
						Engine.PressFire();
						break;
					case "call":
						// Call returns null when it found and invoked a method. Otherwise it
						// returns an error, and no frame is run for that command.
						string error = Call(t);
						if (error != null)
							return error + "\n";
						break;
					case "type":
						// Only an active object qualifies, because Find skips inactive ones.
						// Everything after the name becomes the text, joined with single spaces.
						// "type Box" with no text sets an empty string.
						GameObject field = Find(t[1]);
						if (field == null || field.GetComponent<InputField>() == null)
							return "No active input field by that name.\n";
						field.GetComponent<InputField>().text = string.Join(" ", t, 2, t.Length - 2);
						break;
					case "wait":
						// wait advances by the given number of seconds and returns at once,
						// skipping the extra frame that other commands run.
						Engine.Run(Number(t[1]));
						return null;
					case "look":
						// look only reads the screen, so no frame is run.
						return Look();
					default:
						return "Unknown command. " + Usage + "\n";
				}
			}
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
			{
				return "Could not read '" + line + "'. " + Usage + "\n";
			}
			// Each successful click, hold, key, fire, call and type command advances exactly one
			// frame. That frame is where its effect happens and where the tap released at the top
			// of the command gets its OnMouseUp.
			Engine.Run(1);
			return null;
		}

		static float Number(string s)
		{
			// The invariant culture makes "2.5" read as two and a half whatever the machine's
			// locale.
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		/// <summary>The Nth (from 1) active object of that name, in the order the scene made them.</summary>
		public static GameObject Find(string name, int n = 1)
		{
			// The counter n is decremented only for active objects with a matching name, so n=2
			// returns the second such object. An n of zero or below never reaches zero, and null
			// is returned.
			foreach (GameObject go in Engine.Objects)
				if (go.name == name && go.activeInHierarchy && --n == 0)
					return go;
			return null;
		}

		// call NAME[#N] METHOD [ARG]: a name may hold spaces, so the longest one that exists wins.
		static string Call(string[] t)
		{
			// The method is t[k], the tokens between the command and k form the object name, and
			// the tokens after k form the argument. For "call Start Button OnClick 3", k=4 tries
			// the name "Start Button OnClick". Then k=3 tries "Start Button" with method OnClick
			// and argument "3". Then k=2 tries "Start" with method Button. The first name that
			// finds an object decides.
			for (int k = t.Length - 1; k >= 2; k--)
			{
				string name = string.Join(" ", t, 1, k - 1);
				int n = 1;
				int hash = name.LastIndexOf('#');
				// A '#' at position 0 is kept as part of the name. The else branch is needed
				// because TryParse sets n to 0 when the suffix is not a number. Without it, Find
				// would return null for names like "A#b".
				if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
					name = name.Substring(0, hash);
				else
					n = 1;
				GameObject go = Find(name, n);
				if (go == null)
					continue;
				// A null argument means only methods with no parameters match. Otherwise only
				// methods with exactly one parameter match.
				string arg = k + 1 < t.Length ? string.Join(" ", t, k + 1, t.Length - k - 1) : null;
				// COMPONENT.METHOD picks the component where several have the method.
				string[] method = t[k].Split('.');
				// Components are searched in Engine's order and methods in reflection order, and
				// the first match is invoked. Prefixing the component's type name, as in
				// "Player.Move", limits the search to components of that type.
				foreach (Component c in Engine.Components(go))
					foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
						if (m.Name == method[method.Length - 1] && (method.Length == 1 || c.GetType().Name == method[0])
						    && m.GetParameters().Length == (arg == null ? 0 : 1))
						{
							object[] args = arg == null ? null : new[] { Argument(arg, m.GetParameters()[0].ParameterType) };
							Engine.Click(m, c, args);
							return null;
						}
				// Once an object is found, a missing method ends the search, and shorter names are
				// not tried.
				return "No public method " + t[k] + " on " + name + ".";
			}
			return "No active object by that name.";
		}

		/// <summary>
		/// Argument converts the argument text into the parameter's type.
		/// </summary>
		static object Argument(string arg, Type type)
		{
			if (type == typeof(string))
				return arg;
			// A GameObject parameter receives whatever Find returns, including null when no active
			// object has that name.
			if (type == typeof(GameObject))
				return Find(arg);
			// For any component type, the named object must exist and carry a component of that
			// type, or an ArgumentException is thrown. Execute catches it and reports the line as
			// unreadable.
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Find(arg);
				if (go == null)
					throw new ArgumentException("no object " + arg);
				foreach (Component c in Engine.Components(go))
					if (type.IsInstanceOfType(c))
						return c;
				throw new ArgumentException("no " + type.Name + " on " + arg);
			}
			if (type.IsEnum)
				return Enum.Parse(type, arg, true);
			// Any other type goes through Convert.ChangeType with the invariant culture, so "3"
			// becomes an int and "0.5" a float. Text that cannot be converted throws
			// FormatException or InvalidCastException.
			return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The screen as text: the scene, each UI text that shows, the hearts of the health and
		/// shield bars, and the board around the camera.
		/// </summary>
		public static string Look()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Scene: " + Engine.SceneName);
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy)
					continue;
				Text text = go.GetComponent<Text>();
				// A text is listed only if its object is active and the text is enabled, non-empty
				// and not nearly transparent. Line breaks become " / " so each text stays on one
				// output line.
				if (text != null && text.enabled && text.text != "" && text.color.a > 0.01f)
					sb.AppendLine(go.name + ": " + text.text.Replace("\n", " / "));
			}
			Player player = Object.FindObjectOfType<Player>();
			if (player != null)
			{
				// The player is expected to carry both a HealthBar and a ShieldBar, as PlayScene
				// builds it.
				HealthBar hp = player.GetComponent<HealthBar>();
				ShieldBar shield = player.GetComponent<ShieldBar>();
				sb.AppendLine("Health: " + Hearts(hp.hearts, hp.full, hp.half));
				sb.AppendLine("Shield: " + Hearts(shield.hearts, shield.full, shield.half));
			}
			Arrow arrow = Object.FindObjectOfType<Arrow>();
			if (arrow != null && arrow.enabledItem)
				sb.AppendLine("Arrow: " + Compass(arrow.transform.rotation));
			// The board is drawn only after a GameManager with a BoardManager has made its shadow
			// grid.
			if (GameManager.instance != null && GameManager.instance.boardScript != null && GameManager.instance.boardScript.shadows != null)
				Board(sb, GameManager.instance.boardScript);
			return sb.ToString();
		}

		static readonly string[] Directions = { "east", "north-east", "north", "north-west", "west", "south-west", "south", "south-east" };

		// The way the sprite's up side points: a turn about z of the up direction (north).
		static string Compass(Quaternion rotation)
		{
			// For a turn of θ about z, the quaternion has z = sin(θ/2) and w = cos(θ/2), so
			// 2·atan2(z, w) is θ. Adding 90 makes no turn point north. For example, a 90° turn
			// gives 180 degrees, which is west.
			double degrees = 90 + 2 * Math.Atan2(rotation.z, rotation.w) * 180 / Math.PI;
			// The value is rounded to the nearest multiple of 45 and wrapped into 0..7, including
			// for negative angles. A -90° turn gives 0 degrees, index 0, east. A -135° turn gives
			// -45 degrees, index -1, which wraps to 7, south-east.
			return Directions[(((int)Math.Round(degrees / 45)) % 8 + 8) % 8];
		}

		static string Hearts(List<GameObject> hearts, Sprite full, Sprite half)
		{
			List<string> states = new List<string>();
			foreach (GameObject h in hearts)
				if (h != null)
				{
					Sprite s = h.GetComponent<Image>().sprite;
					// The sprites are compared by reference. This works because Kit.Sprite hands
					// out one instance per name, the same instances the bars hold.
					states.Add(s == full ? "full" : (s == half ? "half" : "empty"));
				}
			return string.Join(" ", states);
		}

		/// <summary>
		/// The view spans 21 columns by 13 rows around the camera.
		/// </summary>
		const int HalfWidth = 10, HalfHeight = 6;

		static void Board(StringBuilder sb, BoardManager board)
		{
			Vector3 cam = Camera.main.transform.position;
			// The camera position is rounded to a whole tile, and it sets both the centre of the
			// view and the rows and columns printed.
			int cx = (int)Math.Round(cam.x), cy = (int)Math.Round(cam.y);
			Dictionary<long, KeyValuePair<int, char>> top = new Dictionary<long, KeyValuePair<int, char>>();
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy)
					continue;
				Vector3 p = go.transform.position;
				int x = (int)Math.Round(p.x), y = (int)Math.Round(p.y);
				if (Math.Abs(x - cx) > HalfWidth || Math.Abs(y - cy) > HalfHeight)
					continue;
				char ch;
				int rank = Rank(go, out ch);
				// x goes in the high 32 bits and y, cast to uint, in the low 32 bits. Each (x, y)
				// pair, negative ones included, gets its own key.
				long key = ((long)x << 32) | (uint)y;
				KeyValuePair<int, char> best;
				// Only a strictly higher rank replaces a tile's entry, so between equal ranks the
				// object made first stays shown. Rank 0 objects are never drawn.
				if (rank > 0 && (!top.TryGetValue(key, out best) || rank > best.Key))
					top[key] = new KeyValuePair<int, char>(rank, ch);
			}
			sb.AppendLine("Board around (" + cx + ", " + cy + "), x " + (cx - HalfWidth) + ".." + (cx + HalfWidth) + " left to right, top row first:");
			// Rows run from the highest y down, so north is at the top. Each row starts with its y
			// value padded to three characters.
			for (int y = cy + HalfHeight; y >= cy - HalfHeight; y--)
			{
				sb.Append(y.ToString().PadLeft(3)).Append(' ');
				for (int x = cx - HalfWidth; x <= cx + HalfWidth; x++)
				{
					KeyValuePair<int, char> best;
					char ch = top.TryGetValue(((long)x << 32) | (uint)y, out best) ? best.Value : ' ';
					float shade = 1;
					// A tile outside the shadow grid, or one without a shadow object, keeps shade
					// 1 and so prints blank like a dark tile.
					if (x >= 0 && y >= 0 && x < board.shadows.Length && y < board.shadows[x].Length && board.shadows[x][y] != null)
						shade = board.shadows[x][y].GetComponent<SpriteRenderer>().color.a;
					// A nearly opaque shadow hides whatever is on the tile. A partly transparent
					// one turns bare floor into ',' but leaves objects on the tile as they are.
					if (shade > 0.99f)
						ch = ' ';
					else if (shade > 0.01f && ch == '.')
						ch = ',';
					sb.Append(ch);
				}
				sb.AppendLine();
			}
			sb.AppendLine("Legend: @ you, E enemy, N NPC, C chest, G gold chest, $ gold, i item, > exit, # wall, * fire, ^ trap, m/x/o move/attack/interact marker, . lit, , half-lit, blank dark");
		}

		// What is drawn on top of a tile: the higher rank wins.
		static int Rank(GameObject go, out char ch)
		{
			ch = ' ';
			SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
			Select select = go.GetComponent<Select>();
			if (select != null)
			{
				ch = select.type == SelectType.Move ? 'm' : (select.type == SelectType.Attack ? 'x' : 'o');
				// A marker counts only while its sprite is visible. A faded marker returns 0 and
				// is not drawn.
				return sprite != null && sprite.color.a > 0.05f ? 10 : 0;
			}
			if (go.GetComponent<Player>() != null)
				return Mark('@', 9, out ch);
			if (go.GetComponent<Enemy>() != null)
				return Mark('E', 8, out ch);
			if (go.GetComponent<NPC>() != null)
				return Mark('N', 7, out ch);
			// Tags are checked after the Player, Enemy and NPC components, so those three win
			// whatever their tag is.
			switch (go.tag)
			{
				case "Chest": return Mark('C', 6, out ch);
				case "ChestGold": return Mark('G', 6, out ch);
				case "Gold":
				case "GoldExplode": return Mark('$', 4, out ch);
				case "Exit": return Mark('>', 3, out ch);
				case "Wall":
				case "SecretWall": return Mark('#', 2, out ch);
				case "Floor": return Mark('.', 1, out ch);
			}
			if (go.GetComponent<Fire>() != null)
				return Mark('*', 5, out ch);
			if (go.GetComponent<Trap>() != null)
				return Mark('^', 5, out ch);
			Bullet bullet = go.GetComponent<Bullet>();
			// This catches shop items, arrows lying on the ground, and objects tagged "Trap" that
			// lack a Trap component, such as the player's placed trap.
			if (go.GetComponent<ItemSell>() != null || (bullet != null && !bullet.isFlying) || go.tag == "Trap")
				return Mark('i', 3, out ch);
			return 0;
		}

		static int Mark(char c, int rank, out char ch)
		{
			ch = c;
			return rank;
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			// The defaults are a folder in the user's profile and a seed taken from the tick
			// count. Both can be overridden by the flags below.
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dungeon-scripts");
			int seed = Environment.TickCount;
			// Arguments are read in flag/value pairs. A flag in the last position, with no value
			// after it, is ignored, and unknown arguments are skipped one at a time.
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--seed")
					seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
				else if (args[i] == "--data")
					data = args[++i];
			}
			Host.Start(data, seed);
			Console.WriteLine("Started at Main. " + Host.Usage);
			string line;
			// Input is read until end of input or a line that is "quit" once trimmed. Commands
			// that return nothing print nothing.
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				string output = Host.Execute(line);
				if (output != null)
					Console.Write(output);
			}
			return 0;
		}
	}
}
