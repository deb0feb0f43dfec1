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
/// A user that a test adds to the seeded group, with every permission flag given, and removes again.
/// </summary>
public sealed class TestUser : IDisposable
{
    public TestUser(int monitor = 1, int userType = 1, string password = "Test@123")
    {
        UserNum = Random.Shared.Next(100000, 999999);
        Name = "test" + UserNum;
        Password = password;
        Db.Scalar("INSERT INTO Users (UserNum, UserName, Password, GroupNum, Ext, UserType, Search, SearchRest, Monitor, Reports, Evaluation, EvalReports, SavCall) " +
                  "VALUES ($1, $2, $3, 1, $4, $5, 1, 1, $6, 1, 1, 1, 1)", UserNum, Name, password, "9" + UserNum, userType, monitor);
    }

    public int UserNum { get; }
    public string Name { get; }
    public string Password { get; }

    public void Dispose() => Db.Scalar("DELETE FROM Users WHERE UserNum = $1", UserNum);
}
