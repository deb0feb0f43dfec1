using System.Diagnostics;
using Npgsql;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelviNix.Tests;

/// <summary>
/// The site's PostgreSQL database, as Web.config names it, for the data that a test puts in.
/// </summary>
public static class Db
{
    private static string ConnectionString =>
        $"Host=127.0.0.1;Port=5432;Database={Site.Setting("DBName")};Username={Site.Setting("DBUser")};Password={Site.DecryptedSetting("DBPassword")};Pooling=false";

    public static object Scalar(string sql, params object[] values)
    {
        using var connection = new NpgsqlConnection(ConnectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        foreach (var value in values) command.Parameters.Add(new NpgsqlParameter { Value = value });
        return command.ExecuteScalar();
    }

    public static List<object[]> Rows(string sql, params object[] values)
    {
        using var connection = new NpgsqlConnection(ConnectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        foreach (var value in values) command.Parameters.Add(new NpgsqlParameter { Value = value });
        using var reader = command.ExecuteReader();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>
    /// Runs pg_ctlcluster on the machine's PostgreSQL cluster: "stop" or "start".
    /// </summary>
    public static void Cluster(string action)
    {
        var cluster = Run("pg_lsclusters", "-h").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Run("pg_ctlcluster", $"{cluster[0]} {cluster[1]} {action}");
    }

    private static string Run(string file, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true })!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }
}

/// <summary>
/// A user that a test adds, with every permission flag given, and removes again with what hangs on
/// it. With ownGroup the user gets a group of its own (numbered as the user) under the seeded one,
/// so that searches see only the test's calls.
/// </summary>
public sealed class TestUser : IDisposable
{
    public TestUser(bool ownGroup = false, int userType = 1, string password = "Test@123")
    {
        UserNum = Random.Shared.Next(100000, 999999);
        Name = "test" + UserNum;
        Password = password;
        GroupNum = ownGroup ? UserNum : 1;
        if (ownGroup) Db.Scalar("INSERT INTO Groups (GroupNum, GroupName, ParentGroup, Depth) VALUES ($1, $2, 1, 2)", GroupNum, "group" + UserNum);
        Db.Scalar("INSERT INTO Users (UserNum, UserName, Password, GroupNum, Ext, UserType, Search, SearchRest, Monitor, Reports, Evaluation, EvalReports, SavCall) " +
                  "VALUES ($1, $2, $3, $4, $5, $6, 1, 1, 1, 1, 1, 1, 1)", UserNum, Name, password, GroupNum, Ext, userType);
    }

    public int UserNum { get; }
    public int GroupNum { get; }
    public string Name { get; }
    public string Password { get; }
    public string Ext => "9" + UserNum;

    /// <summary>
    /// Adds a call of this user: its id is the user number and the given suffix.
    /// </summary>
    public string AddCall(string suffix, string startTime, int duration, string ani = "5550000", int statusFlag = 0, int lod = 0, int userNum = 0)
    {
        var callId = UserNum + suffix;
        Db.Scalar("INSERT INTO CallInfo (CallID, UserNum, GroupNum, Ext, StartTime, Duration, ANI, CallStatusFlag, LODFlag) VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9)",
                  callId, userNum == 0 ? UserNum : userNum, GroupNum, Ext, startTime, duration, ani, statusFlag, lod);
        return callId;
    }

    public void Dispose()
    {
        Db.Scalar("DELETE FROM Surveys WHERE UserNum = $1", UserNum);
        Db.Scalar("DELETE FROM CallInfo WHERE UserNum = $1 OR GroupNum = $2", UserNum, GroupNum == 1 ? -1 : GroupNum);
        Db.Scalar("DELETE FROM Users WHERE UserNum = $1 OR GroupNum = $2", UserNum, GroupNum == 1 ? -1 : GroupNum);
        Db.Scalar("DELETE FROM Groups WHERE GroupNum = $1 AND GroupNum <> 1", GroupNum);
        Db.Scalar("DELETE FROM ExtInfo WHERE Ext = $1", Ext);
        Db.Scalar($"DROP TABLE IF EXISTS \"tbl_AStmp_{Name}{UserNum}{DateTime.Now:yyyyMMdd}\"");
    }
}
