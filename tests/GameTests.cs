/*
 * Tests that drive the real App through Phone, with storage read from the folder in
 * FIREBASE_STORAGE_ROOT. A board is written as each tile's "row;col" position in the order of
 * arrNames, so the solved board has each tile at its home cell and the empty cell at 2;2. Board,
 * Empty and NextTo read that form, and Solve searches it for the shortest way to sSolved. Every
 * test sets the process-wide variable again before it builds a Phone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GamePuzzleTiles;
using Host;
using Xamarin.Forms;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Resolved four folders up from the runner's working directory, so it depends on where the
    /// tests run from.
    /// </summary>
    static readonly string sPictures = Path.GetFullPath("../../../../stubs/Pictures");
    /// <summary>
    /// The two digits name the tile's home cell: Imgbtn12 belongs at 1;2, and no tile belongs at
    /// 2;2.
    /// </summary>
    static readonly string[] arrNames = { "Imgbtn00", "Imgbtn01", "Imgbtn02", "Imgbtn10", "Imgbtn11", "Imgbtn12", "Imgbtn20", "Imgbtn21" };

    /// <summary>
    /// The variable must be set first: the assertions right after Start already see the covers of
    /// this root.
    /// </summary>
    static Phone Start(string root)
    {
        Environment.SetEnvironmentVariable("FIREBASE_STORAGE_ROOT", root);
        return new Phone();
    }

    /// <summary>
    /// Show refills Controls, which would otherwise hold a stale list. Single fails unless exactly
    /// one cover has this puzzle name, and the cast fails if the tap opened no MainPage.
    /// </summary>
    static MainPage Open(Phone phone, string puzzle)
    {
        phone.Show();
        Assert.True(phone.Tap(phone.Controls.Single(c => (c as ImageButton)?.CommandParameter as string == puzzle)));
        return (MainPage)phone.Navigation.CurrentPage;
    }

    static ImageButton Tile(MainPage page, string name) => page.FindByName<ImageButton>(name);

    static IEnumerable<ImageButton> Tiles(MainPage page) => arrNames.Select(n => Tile(page, n));

    /// <summary>
    /// One always exists: the empty cell has two to four neighbours, and each of them holds a tile.
    /// </summary>
    static ImageButton NextToEmpty(MainPage page) => Tiles(page).First(t => NextTo((string)t.CommandParameter, Empty(page)));

    // The tiles' positions, in the order of arrNames.
    static string Board(MainPage page) => string.Join(" ", Tiles(page).Select(t => t.CommandParameter));

    const string sSolved = "0;0 0;1 0;2 1;0 1;1 1;2 2;0 2;1";

    /// <summary>
    /// The one cell of the nine that no tile holds: sSolved gives 2;2. Single throws if two cells
    /// are free.
    /// </summary>
    static string Empty(string board) =>
        new[] { "0;0", "0;1", "0;2", "1;0", "1;1", "1;2", "2;0", "2;1", "2;2" }.Except(board.Split(' ')).Single();

    static string Empty(MainPage page) => Empty(Board(page));

    /// <summary>
    /// Neighbours are one step apart by row plus column: 1;1 and 1;2 give 0+1=1, but 0;0 and 1;1
    /// give 2.
    /// </summary>
    static bool NextTo(string a, string b)
    {
        int[] p = a.Split(';').Select(int.Parse).ToArray(), q = b.Split(';').Select(int.Parse).ToArray();
        return Math.Abs(p[0] - q[0]) + Math.Abs(p[1] - q[1]) == 1;
    }

    [Fact]
    public void StartListsTheCoversUpToTheFirstMissingOne()
    {
        var phone = Start(sPictures);
        Assert.Equal("Select Puzzle.", phone.Navigation.CurrentPage.Title);
        Assert.Contains("[4] ImageButton: PZ4  PZ4.png", phone.Show());

        // This root gets the covers of PZ1, PZ2 and PZ4 only, so a listing that stops at the first
        // missing cover never shows PZ4.
        string root = Directory.CreateTempSubdirectory().FullName;
        foreach (string n in new[] { "PZ1", "PZ2", "PZ4" })
        {
            Directory.CreateDirectory(Path.Combine(root, "APPRoot", n));
            File.Copy(Path.Combine(sPictures, "APPRoot", n, n + ".png"), Path.Combine(root, "APPRoot", n, n + ".png"));
        }
        phone = Start(root);
        phone.Show();
        Assert.Equal(new object[] { "PZ1", "PZ2" }, phone.Controls.Select(c => ((ImageButton)c).CommandParameter));
        // This root holds no tiles: a cover whose tiles cannot be fetched leaves the covers shown.
        Assert.True(phone.Tap(phone.Controls[0]));
        Assert.IsType<PagePictures>(phone.Navigation.CurrentPage);

        // An empty root has no cover, so the covers page gets no content.
        phone = Start(Directory.CreateTempSubdirectory().FullName);
        Assert.Null(((ContentPage)phone.Navigation.CurrentPage).Content);
    }

    [Fact]
    public void TappingACoverOpensThatPuzzleShuffledAndEnabled()
    {
        var page = Open(Start(sPictures), "PZ2");

        Assert.Equal("PZ2.png", Path.GetFileName(((UriImageSource)page.FindByName<ImageButton>("imgPuzzle").Source).Uri.LocalPath));
        // Range(2, 8) gives PZ2_2 to PZ2_9, one picture per tile, whatever order the shuffle left
        // them in.
        Assert.Equal(Enumerable.Range(2, 8).Select(k => "PZ2_" + k + ".png").ToArray(),
            Tiles(page).Select(t => Path.GetFileName(((UriImageSource)t.Source).Uri.LocalPath)).OrderBy(f => f).ToArray());
        Assert.NotEqual(sSolved, Board(page));
        Assert.True(page.FindByName<Grid>("myGridPuzzle").IsEnabled);
        // The move counter starts at "00". After the first move it reads "1".
        Assert.Equal("00", page.FindByName<Label>("lblPuzzle").Text);
        Assert.Matches(@"^\d\d:\d\d$", page.FindByName<Label>("lblPuzzleTime").Text);
    }

    // The fewest taps (indexes into arrNames) from the board to the solved one, by breadth-first search.
    static List<int> Solve(string board)
    {
        // Maps each board reached to the board it came from and the tap that led there. The start
        // board gets (null, -1).
        var from = new Dictionary<string, (string, int)> { [board] = (null, -1) };
        var queue = new Queue<string>(new[] { board });
        while (!from.ContainsKey(sSolved))
        {
            // If the solved board could not be reached, the queue would run dry and Dequeue would
            // throw.
            string current = queue.Dequeue();
            string[] positions = current.Split(' ');
            string empty = Empty(current);
            for (int i = 0; i < positions.Length; i++)
                if (NextTo(positions[i], empty))
                {
                    string[] next = (string[])positions.Clone();
                    // The tile takes the empty cell. Its old cell becomes the one that Empty finds
                    // missing.
                    next[i] = empty;
                    // TryAdd skips boards already seen, so each board keeps the first path that
                    // reached it, which in a breadth-first search is a shortest one.
                    if (from.TryAdd(string.Join(" ", next), (current, i)))
                        queue.Enqueue(string.Join(" ", next));
                }
        }
        var taps = new List<int>();
        // Walks back from the solved board and inserts each tap at the front, so the taps come out
        // in play order.
        for (string b = sSolved; b != board; b = from[b].Item1)
            taps.Insert(0, from[b].Item2);
        return taps;
    }

    [Fact]
    public void ANewGameIsNeverSolvedAndIsPlayedByTapsToGameOver()
    {
        var phone = Start(sPictures);
        var page = Open(phone, "PZ1");

        List<int> taps = Solve(Board(page));
        // Each slide swaps the empty cell with a tile, so every way to the solved board has the
        // odd length of the shuffle: the board is not solved, whatever the shuffle drew.
        Assert.Equal(1, taps.Count % 2);
        foreach (int i in taps)
            Assert.True(phone.Tap(Tile(page, arrNames[i])));

        Assert.Equal("Game over", phone.Alert.Title);
        Assert.StartsWith("Number of shots: " + taps.Count + " / duration: ", phone.Alert.Message);
        phone.Answer("OK");
        // Once the game is over, every tile refuses a tap, even after the alert is closed.
        Assert.All(arrNames, n => Assert.False(phone.Tap(Tile(page, n))));
    }

    [Fact]
    public void TappingTheCoverPutsTheBoardInOrderUntilStart()
    {
        var phone = Start(sPictures);
        var page = Open(phone, "PZ2");

        // The cover shows the solved board as a preview, and the tiles stay locked until a new
        // game is started.
        Assert.True(phone.Tap(page.FindByName<ImageButton>("imgPuzzle")));
        Assert.Equal(sSolved, Board(page));
        Assert.Equal("Prêt ...", page.FindByName<Label>("lblPuzzle").Text);
        Assert.False(phone.Tap(Tile(page, "Imgbtn21")));

        phone.Tap(page.FindByName<Button>("btnRestart"));
        phone.Answer("Start");
        Assert.True(phone.Tap(NextToEmpty(page)));
    }

    [Fact]
    public void OnlyATileNextToTheEmptyCellSlidesAndIsCounted()
    {
        var phone = Start(sPictures);
        var page = Open(phone, "PZ1");
        string empty = Empty(page);
        // A far tile always exists: at most four of the eight tiles touch the empty cell.
        var far = Tiles(page).First(t => !NextTo((string)t.CommandParameter, empty));
        var near = NextToEmpty(page);
        string board = Board(page), nearFrom = (string)near.CommandParameter;

        phone.Tap(far);
        // A tap on a tile that does not touch the empty cell changes neither the board nor the
        // counter.
        Assert.Equal(board, Board(page));
        Assert.Equal("00", page.FindByName<Label>("lblPuzzle").Text);

        phone.Tap(near);
        // The slid tile takes the empty cell, and its old cell becomes empty.
        Assert.Equal(empty, near.CommandParameter);
        Assert.Equal(nearFrom, Empty(page));
        Assert.Equal("1", page.FindByName<Label>("lblPuzzle").Text);
    }

    [Fact]
    public void RestartCancelKeepsTheBoardAndStartShufflesANewGame()
    {
        var phone = Start(sPictures);
        var page = Open(phone, "PZ3");
        phone.Tap(NextToEmpty(page));
        string board = Board(page);
        var start = page.FindByName<Button>("btnRestart");

        phone.Tap(start);
        Assert.Equal("Start", phone.Alert.Accept);
        // Any answer but the Accept button keeps the game going.
        phone.Answer("Cancel");
        Assert.Equal(board, Board(page));
        Assert.Equal("1", page.FindByName<Label>("lblPuzzle").Text);

        phone.Tap(start);
        phone.Answer("Start");
        Assert.Equal("00", page.FindByName<Label>("lblPuzzle").Text);
        Assert.True(page.FindByName<Grid>("myGridPuzzle").IsEnabled);
        Assert.NotEqual(sSolved, Board(page));
    }

    [Fact]
    public void TheInterstitialAdIsShownOnceMoreThanThirtyMovesAreMade()
    {
        var phone = Start(sPictures);
        var page = Open(phone, "PZ4");
        // A tile whose home is not the empty cell: sliding it there and back never solves the board.
        var tile = Tiles(page).First(t => NextTo((string)t.CommandParameter, Empty(page))
            && t != Tile(page, "Imgbtn" + Empty(page).Replace(";", "")));
        // The stub ad only prints to Console, so the output is captured to count it and then
        // restored.
        var screen = new StringWriter();
        var console = Console.Out;
        Console.SetOut(screen);
        for (int i = 0; i < 32; i++)
            Assert.True(phone.Tap(tile));
        Console.SetOut(console);

        // Exactly one ad line in 32 moves: it comes once the count passes thirty and does not come
        // again.
        Assert.Single(screen.ToString().Split('\n'), l => l.Contains("full-screen ad"));
        Assert.Equal("32", page.FindByName<Label>("lblPuzzle").Text);
    }

    [Fact]
    public void BackReturnsFromAPuzzleToTheCovers()
    {
        var phone = Start(sPictures);
        Open(phone, "PZ2");

        phone.Back();

        Assert.IsType<PagePictures>(phone.Navigation.CurrentPage);
        Assert.Equal(1, phone.Navigation.StackDepth);
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        // Runs the built Host program under mono as a separate process, with the picture root
        // passed in its own environment.
        var host = Process.Start(new ProcessStartInfo("mono", Path.GetFullPath("../../../../stubs/Host/bin/Debug/net461/Host.exe"))
        {
            RedirectStandardInput = true, Environment = { ["FIREBASE_STORAGE_ROOT"] = sPictures }
        });
        host.StandardInput.WriteLine("1");
        // "1" opens the first cover. "12" then names the twelfth control of the page shown after
        // that tap, which is expected to end the process.
        host.StandardInput.WriteLine("12");

        bool exited = host.WaitForExit(30000);
        // A host that hangs is killed, so it does not outlive the test.
        if (!exited)
            host.Kill();
        Assert.True(exited);
    }
}
