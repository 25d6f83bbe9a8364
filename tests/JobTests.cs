/*
 * End-to-end tests run Program.Main against HanafosServer, which is started on a free local port
 * and reached by passing its address with -proxy. Standard output and error go into one shared
 * writer, so usage and error text can be asserted alongside normal output. Run checks each
 * command's exit code in turn, against a single server whose state carries over between commands.
 * One test checks SplitPages directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SolvaVo.App.FreeSMS;
using SolvaVo.Stubs;
using Xunit;

public class JobTests
{
    // Starts the site stand-in with the account, runs each command through the program's proxy setting, returns what it printed
    static string Run(string account, int exitcode, params string[][] commands)
    {
        // Port 0 makes the system pick a free port; the listener is stopped right away so the
        // server can bind that port.
        TcpListener free=new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port=((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string file=Path.GetTempFileName();
        File.WriteAllText(file, account);
        HanafosServer server=new HanafosServer();
        server.Start(port, file);
        // Start has already read the whole file with ReadAllLines, so the file can be deleted at
        // once.
        File.Delete(file);
        StringWriter output=new StringWriter();
        Console.SetOut(output);
        Console.SetError(output);
        try
        {
            foreach(string[] command in commands)
                Assert.Equal(exitcode, Program.Main(new string[] { "-proxy", "http://127.0.0.1:"+port+"/" }.Concat(command).ToArray()));
        }
        finally
        {
            // Stop runs in finally, so the listener is closed even when an exit-code assertion
            // fails.
            server.Stop();
        }
        return output.ToString();
    }

    [Fact]
    public void PageSplitMovesHangulAcrossBoundaryWhole()
    {
        // 79 letters fill 79 of 80 bytes, and 가 takes 2 bytes in EUC-KR, so it moves whole to the
        // second page together with 나.
        Assert.Equal(new string[] { new string('a', 79), "가나" }, Program.SplitPages(new string('a', 79)+"가나", 80));
    }

    [Fact]
    public void LoginWithWrongPasswordFails()
    {
        Assert.Contains("로그인할 수 없습니다", Run("kim,secret,김하나,골드,1", 1, new string[] { "kim", "wrong", "status" }));
    }

    [Fact]
    public void StatusShowsUserAndUsed()
    {
        // With 48 remaining, the expected line reads 2 used of 50.
        Assert.Contains("김하나 님, 2/50", Run("kim,secret,김하나,골드,48", 0, new string[] { "kim", "secret", "status" }));
    }

    [Fact]
    public void SendThenHistoryShowsSentAndFailedPages()
    {
        // Forty Hangul characters take 80 bytes in EUC-KR; the test expects 하세요 to land on a
        // second page, which gives the two pages it asserts.
        string message=string.Concat(Enumerable.Repeat("안녕", 20));
        // The account has only 1 send left, so only the first page to the first number is expected
        // to succeed, and the later sends fail.
        string output=Run("kim,secret,김하나,골드,1", 0, new string[] { "kim", "secret", "send", "010-1111-2222", "010-3333-4444,010-5555-6666", message+"하세요" }, new string[] { "kim", "secret", "history" });
        Assert.Contains("2 페이지", output);
        Assert.Matches("성공 \\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d 01033334444 "+message+"\n", output);
        Assert.Contains("실패 - 01033334444 하세요", output);
        Assert.Contains("실패 - 01055556666 하세요", output);
    }

    [Fact]
    public void AddressBookListsAllValues()
    {
        string output=Run("kim,secret,김하나,골드,1\n가족,박철수,02-123-4567,010-1234-5678\n친구,이영희,031-765-4321,011-9876-5432", 0, new string[] { "kim", "secret", "addressbook" });
        Assert.Contains("가족 박철수 02-123-4567 010-1234-5678", output);
        Assert.Contains("친구 이영희 031-765-4321 011-9876-5432", output);
    }
}
