// Stand-in for the kit's board: a pseudo-terminal whose slave is linked as /dev/tty.<name>, so the
// program's port scan finds it. Every 20 ms it reports its eight sensors (0-5 the analog inputs
// A0-A5, 6 and 7 the digital inputs D2 and D3) in the board's framing, and it prints each output
// pin that the program sets. The program reads each sensor as eight bits: 0-255.
using System;
using System.Runtime.InteropServices;
using System.Threading;

public class Board : IDisposable {
	private const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800, F_GETFL = 3, F_SETFL = 4;

	private readonly int master;
	private readonly int slave;
	private readonly string link;
	private readonly int[] sensors = new int[8];
	private readonly int[] pins = new int[16];
	private readonly Thread wire;
	private volatile bool plugged = true;
	private int header = -1;

	public Board(string name = "board") {
		master = posix_openpt(O_RDWR | O_NOCTTY);
		grantpt(master);
		unlockpt(master);
		fcntl(master, F_SETFL, fcntl(master, F_GETFL, 0) | O_NONBLOCK);
		string slavePath = Marshal.PtrToStringAnsi(ptsname(master));

		// The board keeps the slave open too, in raw mode, so its bytes pass unchanged.
		slave = open(slavePath, O_RDWR | O_NOCTTY);
		byte[] termios = new byte[256];
		tcgetattr(slave, termios);
		cfmakeraw(termios);
		tcsetattr(slave, 0, termios);

		link = "/dev/tty." + name;
		unlink(link);
		symlink(slavePath, link);
		for (int i = 0; i < pins.Length; i++) {
			pins[i] = -1;
		}

		wire = new Thread(run);
		wire.IsBackground = true;
		wire.Start();
	}

	public string port {
		get { return link; }
	}

	// Sensor k: 0-5 for A0-A5, 6 and 7 for D2 and D3.
	public void setSensor(int k, int value) {
		sensors[k] = value;
	}

	// The last value the program set on the pin, or -1.
	public int pin(int number) {
		return pins[number];
	}

	private void run() {
		byte[] report = new byte[16];
		byte[] received = new byte[256];
		while (plugged) {
			for (int k = 0; k < 8; k++) {
				report[2 * k] = (byte)(0x80 | k << 3 | (sensors[k] >> 7 & 7));
				report[2 * k + 1] = (byte)(sensors[k] & 0x7F);
			}
			write(master, report, (IntPtr)report.Length);

			int count;
			while ((count = (int)read(master, received, (IntPtr)received.Length)) > 0) {
				for (int i = 0; i < count; i++) {
					take(received[i]);
				}
			}
			Thread.Sleep(20);
		}
	}

	// Two bytes a port: pin = header>>3 & 15, value = (header & 7)<<7 | the low byte.
	private void take(byte b) {
		if ((b & 0x80) != 0) {
			header = b;
			return;
		}
		if (header < 0) {
			return;
		}
		int number = header >> 3 & 15, value = (header & 7) << 7 | b;
		header = -1;
		if (pins[number] != value) {
			pins[number] = value;
			Console.WriteLine("pin " + number + " = " + value);
		}
	}

	// As if the cable were pulled: the link goes and the terminal closes.
	public void Dispose() {
		if (!plugged) {
			return;
		}
		plugged = false;
		wire.Join();
		unlink(link);
		close(slave);
		close(master);
	}

	// Lines "A3 120" or "D2 1" set a sensor; "quit" or the end of input pulls the cable.
	public static void Main(string[] args) {
		using (Board board = new Board(args.Length > 0 ? args[0] : "board")) {
			Console.WriteLine("board on " + board.port);
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
				string[] words = line.Trim().Split(' ');
				int k, value;
				if (words.Length == 2 && words[0].Length == 2 && int.TryParse(words[0].Substring(1), out k) && int.TryParse(words[1], out value)) {
					board.setSensor(words[0][0] == 'D' ? k + 4 : k, value);
				}
			}
		}
	}

	[DllImport("libc")] static extern int posix_openpt(int flags);
	[DllImport("libc")] static extern int grantpt(int fd);
	[DllImport("libc")] static extern int unlockpt(int fd);
	[DllImport("libc")] static extern IntPtr ptsname(int fd);
	[DllImport("libc")] static extern int open(string path, int flags);
	[DllImport("libc")] static extern int close(int fd);
	[DllImport("libc")] static extern int fcntl(int fd, int cmd, int arg);
	[DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
	[DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
	[DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
	[DllImport("libc")] static extern int tcsetattr(int fd, int actions, byte[] termios);
	[DllImport("libc")] static extern void cfmakeraw(byte[] termios);
	[DllImport("libc")] static extern int symlink(string target, string path);
	[DllImport("libc")] static extern int unlink(string path);
}
