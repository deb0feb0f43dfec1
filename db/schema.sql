-- The site's database on PostgreSQL: its tables and, as functions, the stored procedures that the
-- code calls, with the names and parameter names it uses.

-- Groups form a tree; a top-level group has ParentGroup 1000.
CREATE TABLE Groups (
    GroupNum integer PRIMARY KEY,
    GroupName text NOT NULL,
    ParentGroup integer NOT NULL DEFAULT 1000,
    Depth integer NOT NULL DEFAULT 1
);

-- UserType 1 sees every QA form and evaluation, 0 is an agent. The flags are 1 or 0.
CREATE TABLE Users (
    UserNum integer PRIMARY KEY,
    UserName text NOT NULL UNIQUE,
    Password text NOT NULL,
    GroupNum integer NOT NULL REFERENCES Groups,
    Ext text NOT NULL DEFAULT '',
    Email text NOT NULL DEFAULT '',
    IndexNum integer NOT NULL DEFAULT 0,
    UserType integer NOT NULL DEFAULT 0,
    Status integer NOT NULL DEFAULT 1,
    SelectType integer NOT NULL DEFAULT 0,
    ViewID integer NOT NULL DEFAULT 0,
    Search integer NOT NULL DEFAULT 0,
    SearchRest integer NOT NULL DEFAULT 0,
    Monitor integer NOT NULL DEFAULT 0,
    Reports integer NOT NULL DEFAULT 0,
    Evaluation integer NOT NULL DEFAULT 0,
    EvalReports integer NOT NULL DEFAULT 0,
    SavCall integer NOT NULL DEFAULT 0
);

-- The user's details for a matching, active user name and password; no row otherwise.
CREATE FUNCTION Authenticate(UserName text, Password text)
RETURNS TABLE (Depth integer, Email text, EvalReports integer, Evaluation integer, GroupNum integer, IndexNum integer,
               Monitor integer, ParentGroup integer, Reports integer, SavCall integer, search integer, SearchRest integer,
               SelectType integer, Status integer, UserNum integer, UserType integer, ViewID integer)
LANGUAGE sql STABLE AS $$
    SELECT g.Depth, u.Email, u.EvalReports, u.Evaluation, u.GroupNum, u.IndexNum, u.Monitor, g.ParentGroup, u.Reports,
           u.SavCall, u.Search, u.SearchRest, u.SelectType, u.Status, u.UserNum, u.UserType, u.ViewID
    FROM Users u JOIN Groups g ON g.GroupNum = u.GroupNum
    WHERE u.UserName = Authenticate.UserName AND u.Password = Authenticate.Password AND u.Status = 1
$$;

-- The number of users changed: 1, or 0 for an unknown login name.
CREATE FUNCTION ChangePassword(LoginName text, NewPassword text) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE Users SET Password = ChangePassword.NewPassword WHERE UserName = ChangePassword.LoginName RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

-- The user's own group (shown at the top, under 1000) and the groups below it down to MaxLevel
-- levels, with their users whose Status is the one asked for. Type 1 leaves the users out, Type 2
-- the groups (the users are then listed at the top).
CREATE FUNCTION GetusersTree(UserNum integer, MaxLevel integer, Status integer, Type integer)
RETURNS TABLE (GroupID text, ParentGroupID text, NodeCaption text, IsGroup integer, Param1 text, Param2 text)
LANGUAGE sql STABLE AS $$
    WITH RECURSIVE tree (GroupNum, Parent, Level) AS (
        SELECT u.GroupNum, 1000, 1 FROM Users u WHERE u.UserNum = GetusersTree.UserNum
        UNION ALL
        SELECT g.GroupNum, g.ParentGroup, t.Level + 1 FROM Groups g JOIN tree t ON g.ParentGroup = t.GroupNum
        WHERE t.Level < GetusersTree.MaxLevel
    )
    SELECT t.GroupNum::text, t.Parent::text, g.GroupName, 1, g.GroupNum::text, ''
    FROM tree t JOIN Groups g ON g.GroupNum = t.GroupNum
    WHERE GetusersTree.Type <> 2
    UNION ALL
    SELECT 'U' || u.UserNum, CASE WHEN GetusersTree.Type = 2 THEN '1000' ELSE u.GroupNum::text END, u.UserName, 0, u.UserNum::text, u.Ext
    FROM Users u JOIN tree t ON t.GroupNum = u.GroupNum
    WHERE u.Status = GetusersTree.Status AND GetusersTree.Type <> 1
$$;
