/*
 * Runs the program against a pseudo-terminal board with fixed sensor values and presses its
 * buttons through Scene. It then checks the printed screen, the pins the board recorded and the
 * answers of the HTTP interface on port 9012. Each test connects first, then waits for a reading.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Xunit;

public class BoardTests : Scene {
	/// <summary>
	/// As a field initializer this runs before the Scene constructor, so the board exists before
	/// the player is reset and the console captured.
	/// </summary>
	private readonly Board board = new Board("testboard");

	public BoardTests() {
		board.setSensor(0, 10);
		// A5 at 200 goes out as the pair 0xA9, 72: 0x80 | 5<<3 | 200>>7, then 200 & 0x7F.
		board.setSensor(5, 200);
		board.setSensor(6, 1);
		board.setSensor(7, 0);
		Open();
	}

	private void Connect() {
		Click("btnConnect");
		// Waiting for the A5 row, not just the click, means reports are already arriving when the
		// test goes on.
		Assert.True(Until(() => Shows("A5/value: 200")));
	}

	// The answer of the bridge's HTTP interface, or null when nothing listens.
	private static string Get(string path) {
		try {
			using (TcpClient client = new TcpClient("127.0.0.1", 9012)) {
				client.ReceiveTimeout = 3000;
				byte[] request = Encoding.ASCII.GetBytes("GET " + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
				client.GetStream().Write(request, 0, request.Length);
				return new StreamReader(client.GetStream()).ReadToEnd();
			}
		} catch (Exception e) when (e is SocketException || e is IOException) {
			return null;
		}
	}

	[Fact]
	public void ConnectShowsTheReadings() {
		Connect();
		Assert.Contains("ScreenMain/statusText: Connected", Screen());
		Assert.Equal("state_alarm_green", Find<UISprite>("statusIcon").spriteName);
		Assert.Equal("Disconnect", Find<UILabel>("connectText").text);
		Assert.Contains("A0/value: 10", Screen());
		Assert.Contains("D2/value: True", Screen());
		Assert.Contains("D3/value: False", Screen());

		board.setSensor(0, 42);
		// The board reports every 20 ms, so one second leaves room for the new value to show.
		Assert.True(Until(() => Shows("A0/value: 42"), 1));
	}

	[Fact]
	public void PollAnswersTheReadings() {
		Connect();
		string answer = Get("/poll");
		Assert.StartsWith("HTTP/1.1 200 OK", answer);
		// A1 to A4 were never set, so they read 0.
		Assert.Contains("digitalRead/2 true\ndigitalRead/3 false\nanalogRead/0 10\nanalogRead/1 0\nanalogRead/2 0\nanalogRead/3 0\nanalogRead/4 0\nanalogRead/5 200\n", answer);
	}

	[Fact]
	public void CommandsReachThePins() {
		Connect();
		Tuple<string, int, int>[] commands = {
			Tuple.Create("/digitalWrite/13/on", 13, 1),
			Tuple.Create("/digitalWrite/10/%EC%BC%9C%EA%B8%B0", 10, 1),
			Tuple.Create("/analogWrite/9/128", 9, 128),
			Tuple.Create("/servoMotor/90", 8, 90),
			Tuple.Create("/dcMotor/left/clockwise", 4, 0),
			Tuple.Create("/dcMotor/right/anticlockwise", 7, 180),
		};
		foreach (Tuple<string, int, int> command in commands) {
			Get(command.Item1);
			// Checked on the pin the board last received, not on the HTTP answer; the path names
			// the failing command.
			Assert.True(Until(() => board.pin(command.Item2) == command.Item3, 2), command.Item1);
		}

		// In the order Pins reads them: pins 4 to 13.
		int[] reset = { 255, 255, 255, 255, 0, 255, 0, 0, 0, 0 };
		Get("/analogWrite/9/high");
		Get("/reset_all");
		Assert.True(Until(() => Pins().SequenceEqual(reset), 2));

		Get("/digitalWrite/3/on");
		Run(0.3);
		// After the pause, pins 4 to 13 must still hold the reset values.
		Assert.Equal(reset, Pins());
	}

	private int[] Pins() {
		return Array.ConvertAll(new[] { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 }, board.pin);
	}

	[Fact]
	public void DisconnectAndReconnect() {
		Connect();
		Click("btnConnect");
		Assert.Equal("Connect", Find<UILabel>("connectText").text);
		Assert.Null(Get("/poll"));

		Click("btnConnect");
		Assert.True(Until(() => Find<UILabel>("connectText").text == "Disconnect"));
		Assert.Contains("analogRead/5 200", Get("/poll"));
	}

	[Fact]
	public void PullingTheBoardShowsTheError() {
		Connect();
		board.Dispose();
		Assert.True(Until(() => Find<UILabel>("statusText").text == "Connection error"));
		Assert.Equal("state_alarm_red", Find<UISprite>("statusIcon").spriteName);
		Assert.Null(Get("/poll"));
	}

	public override void Dispose() {
		base.Dispose();
		// A second Board.Dispose returns at once, as after PullingTheBoardShowsTheError.
		board.Dispose();
	}
}
