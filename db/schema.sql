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

-- The helpers that the given SQL names with the dbo. prefix.
CREATE SCHEMA dbo;

-- Extension names, EI in the given SQL.
CREATE TABLE ExtInfo (
    Ext text PRIMARY KEY,
    ExtName text NOT NULL DEFAULT ''
);

-- Recorded calls, CI in the given SQL. StartTime is text yyyyMMddHHmmss and Duration milliseconds.
-- CallStatusFlag holds 1 for critical and 2 for starred, added; Direction is 1 incoming, 2 outgoing.
CREATE TABLE CallInfo (
    CallID text PRIMARY KEY,
    UserNum integer NOT NULL,
    GroupNum integer NOT NULL,
    Ext text NOT NULL DEFAULT '',
    StartTime text NOT NULL,
    Duration integer NOT NULL DEFAULT 0,
    Direction integer NOT NULL DEFAULT 1,
    Answered integer NOT NULL DEFAULT 1,
    ANI text,
    CalledID text,
    CustName text,
    CustNum text,
    CustInfo2 text,
    CustInfo3 text,
    CustInfo4 text,
    ANI_NAME text,
    ANI_PH text,
    ANI_DETAILS text,
    CALL_COMMENT text,
    Tag1 text,
    Tag2 text,
    Tag3 text,
    Tag4 text,
    FileName text,
    VideoFileName text,
    RecorderIP text,
    PlayServerPort text,
    InHDD integer NOT NULL DEFAULT 1,
    CallIndex integer NOT NULL DEFAULT 0,
    BackupID text,
    RetainValue text,
    CallStatusFlag integer NOT NULL DEFAULT 0,
    LODFlag integer NOT NULL DEFAULT 0,
    BookMarkFlag integer NOT NULL DEFAULT 0,
    CallRating integer NOT NULL DEFAULT 0
);

CREATE TABLE BookMarks (
    ID serial PRIMARY KEY,
    CallID text NOT NULL REFERENCES CallInfo ON DELETE CASCADE,
    BookMarkPos text NOT NULL,
    BookMarkText text NOT NULL
);

-- Seconds as HH:MM:SS.
CREATE FUNCTION dbo.fn_IntToTimeFix(Seconds integer) RETURNS text
LANGUAGE sql IMMUTABLE AS $$
    SELECT lpad((Seconds / 3600)::text, 2, '0') || ':' || lpad((Seconds / 60 % 60)::text, 2, '0') || ':' || lpad((Seconds % 60)::text, 2, '0')
$$;

-- A call's bookmark texts, one a line.
CREATE FUNCTION dbo.BOOKMARKSFUNC(CallID text) RETURNS text
LANGUAGE sql STABLE AS $$
    SELECT string_agg(b.BookMarkText, E'\n' ORDER BY b.ID) FROM BookMarks b WHERE b.CallID = BOOKMARKSFUNC.CallID
$$;

-- A call as the call grid shows it, with the CallInfo columns that searches and option strings name.
CREATE VIEW CallRows AS
    SELECT 0 AS idx, CI.CallID, CI.UserNum, CI.GroupNum, CI.Ext, CI.StartTime, CI.Duration, CI.Direction, CI.Answered,
           CI.ANI, CI.CalledID, CI.CustName, CI.ANI_NAME, CI.ANI_PH, CI.ANI_DETAILS, CI.CALL_COMMENT,
           CI.Tag1, CI.Tag2, CI.Tag3, CI.Tag4, CI.CallStatusFlag, CI.LODFlag, CI.BookMarkFlag, CI.CallRating,
           A.UserName AS UserNameIDX, dbo.BOOKMARKSFUNC(CI.CallID) AS BookmarksIDX, CI.CALL_COMMENT AS CallCommentIDX,
           dbo.fn_IntToTimeFix(CI.Duration / 1000) AS CallDurationIDX, CI.ANI AS CallerIDX, CI.CalledID AS CalledIDX,
           CI.CallID AS CallIDIDX, concat_ws(',', nullif(CI.Tag1, ''), nullif(CI.Tag2, ''), nullif(CI.Tag3, ''), nullif(CI.Tag4, '')) AS CallTagIDX,
           to_char(to_timestamp(CI.StartTime, 'YYYYMMDDHH24MISS'), 'YYYY-MM-DD HH24:MI:SS') AS CallTimeIDX,
           CI.Ext AS ExtIDX, EI.ExtName AS ExtNameIDX, G.GroupName AS GroupNameIDX, CI.RetainValue AS RetainValueIDX,
           CI.CustInfo2 AS ROD_CustInfo2IDX, CI.CustName AS ROD_CustNameIDX, CI.CustNum AS ROD_CustNumIDX,
           CI.ANI_NAME AS ANI_NAMEIDX, CI.ANI_PH AS ANI_PHIDX, CI.ANI_DETAILS AS ANI_DETAILSIDX,
           substr(CI.StartTime, 1, 8) AS StartDayIDX, substr(CI.StartTime, 9, 6) AS StartTimeIDX, CI.RecorderIP AS RecorderIPIDX,
           CI.InHDD AS InHDDIDX, CI.CallIndex AS CallIndexIDX, CI.BackupID AS BackupIDIDX, CI.FileName AS AudioFileNameIDX,
           CI.VideoFileName AS VideoFileNameIDX, CI.PlayServerPort AS PlayServerPortIDX, CI.CallStatusFlag AS CallStatusFlagIDX,
           CI.LODFlag AS LODFlagIDX, CI.BookMarkFlag AS BookMarkFlagIDX, CI.Direction AS DirectionIDX, 0 AS EvalStatusIDX
    FROM CallInfo CI
    LEFT JOIN Users A ON A.UserNum = CI.UserNum
    LEFT JOIN Groups G ON G.GroupNum = CI.GroupNum
    LEFT JOIN ExtInfo EI ON EI.Ext = CI.Ext;

-- The calls a user may search: an agent (UserType 0) their own, anyone else those of their group
-- and the groups below it.
CREATE FUNCTION SearchableCalls(UserNum integer) RETURNS SETOF CallRows
LANGUAGE sql STABLE AS $$
    SELECT c.* FROM CallRows c
    WHERE EXISTS (SELECT 1 FROM Users u WHERE u.UserNum = SearchableCalls.UserNum AND u.UserType = 0 AND c.UserNum = u.UserNum)
       OR EXISTS (SELECT 1 FROM Users u WHERE u.UserNum = SearchableCalls.UserNum AND u.UserType <> 0
                  AND c.GroupNum IN (SELECT t.Param1::integer FROM GetusersTree(SearchableCalls.UserNum, 100, 1, 1) t))
$$;

-- Puts the matching calls, at most TotalCount of them, newest first, into the caller's buffer table
-- and returns the number of matches. Dates and times are a day range and a time of day window; a
-- duration range of 00:00:00 to 00:00:00 and an empty date, time or text leave that filter out;
-- the flags filter when they are 1, the lists when they are not 0. OptionSTR is SQL on CI joined
-- to the query.
CREATE FUNCTION FindCalls(BufferName text, StartDate text, EndDate text, StartTime text, EndTime text, StartDuration text,
                          EndDuration text, TotalCount integer, FieldsText text, Field text, Critical text, StarMark text,
                          BookMark text, LOD text, RatingLevel text, CallDirection text, CallAnswered text, OptionSTR text,
                          UserNum text) RETURNS integer
LANGUAGE plpgsql AS $$
DECLARE
    conditions text := ' WHERE ($1 IS NULL OR substr(CI.StartTime, 1, 8) >= $1) AND ($2 IS NULL OR substr(CI.StartTime, 1, 8) <= $2)'
        || ' AND ($3 IS NULL OR substr(CI.StartTime, 9, 6) >= $3) AND ($4 IS NULL OR substr(CI.StartTime, 9, 6) <= $4)'
        || ' AND ($5 = 0 AND $6 = 0 OR CI.Duration BETWEEN $5 AND $6)'
        || ' AND ($7 IS NULL OR (CASE lower($8) WHEN ''ani'' THEN CI.ANI WHEN ''calledid'' THEN CI.CalledID WHEN ''custname'' THEN CI.CustName'
        || ' WHEN ''call_comment'' THEN CI.CALL_COMMENT WHEN ''tag'' THEN CI.CallTagIDX END) ILIKE ''%'' || $7 || ''%'')'
        || ' AND ($9 <> ''1'' OR CI.CallStatusFlag & 1 = 1) AND ($10 <> ''1'' OR CI.CallStatusFlag & 2 = 2)'
        || ' AND ($11 <> ''1'' OR CI.BookMarkFlag = 1) AND ($12 <> ''1'' OR CI.LODFlag = 1)'
        || ' AND ($13 = 0 OR CI.CallRating = $13) AND ($14 = 0 OR CI.Direction = $14)'
        || ' AND ($15 = 0 OR CI.Answered = CASE WHEN $15 = 1 THEN 1 ELSE 0 END) '
        || coalesce(OptionSTR, '');
    fromDay text := to_char(nullif(StartDate, '')::date, 'YYYYMMDD');
    toDay text := to_char(nullif(EndDate, '')::date, 'YYYYMMDD');
    fromTime text := to_char(nullif(StartTime, '')::time, 'HH24MISS');
    toTime text := to_char(nullif(EndTime, '')::time, 'HH24MISS');
    fromMs integer := extract(epoch FROM coalesce(nullif(StartDuration, ''), '0')::interval) * 1000;
    toMs integer := extract(epoch FROM coalesce(nullif(EndDuration, ''), '0')::interval) * 1000;
    matches integer;
BEGIN
    EXECUTE format('DROP TABLE IF EXISTS %I', BufferName);
    EXECUTE format('CREATE TABLE %I AS SELECT * FROM CallRows LIMIT 0', BufferName);
    EXECUTE 'SELECT count(*) FROM SearchableCalls($16) CI' || conditions INTO matches
        USING fromDay, toDay, fromTime, toTime, fromMs, toMs, nullif(FieldsText, ''), Field, coalesce(Critical, ''), coalesce(StarMark, ''),
              coalesce(BookMark, ''), coalesce(LOD, ''), coalesce(nullif(RatingLevel, ''), '0')::integer,
              coalesce(nullif(CallDirection, ''), '0')::integer, coalesce(nullif(CallAnswered, ''), '0')::integer, UserNum::integer;
    EXECUTE format('INSERT INTO %I SELECT * FROM SearchableCalls($16) CI', BufferName) || conditions || ' ORDER BY CI.StartTime DESC, CI.CallID LIMIT $17'
        USING fromDay, toDay, fromTime, toTime, fromMs, toMs, nullif(FieldsText, ''), Field, coalesce(Critical, ''), coalesce(StarMark, ''),
              coalesce(BookMark, ''), coalesce(LOD, ''), coalesce(nullif(RatingLevel, ''), '0')::integer,
              coalesce(nullif(CallDirection, ''), '0')::integer, coalesce(nullif(CallAnswered, ''), '0')::integer, UserNum::integer, TotalCount;
    EXECUTE format('UPDATE %1$I b SET idx = r.n FROM (SELECT CallID, row_number() OVER (ORDER BY StartTime DESC, CallID) AS n FROM %1$I) r '
                   'WHERE b.CallID = r.CallID', BufferName);
    RETURN matches;
END
$$;

-- One page of a buffer table of calls, in sidx order (a column of the grid; else the search's order)
-- and sord direction.
CREATE FUNCTION FindCalls_GetData(BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF CallRows
LANGUAGE plpgsql AS $$
DECLARE
    orderBy text := 'idx';
BEGIN
    IF EXISTS (SELECT 1 FROM information_schema.columns c WHERE c.table_name = 'callrows' AND c.column_name = lower(sidx)) THEN
        orderBy := lower(sidx);
    END IF;
    RETURN QUERY EXECUTE format('SELECT * FROM %I ORDER BY %I %s, idx LIMIT $1 OFFSET $2', BufferName, orderBy,
                                CASE WHEN lower(sord) = 'desc' THEN 'DESC' ELSE 'ASC' END)
        USING rows, (page - 1) * rows;
END
$$;

CREATE FUNCTION FindCalls_GetDataPaging(BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF CallRows
LANGUAGE sql AS $$
    SELECT * FROM FindCalls_GetData(BufferName, sidx, sord, page, rows)
$$;

-- Each call edit returns the number of calls it changed, 0 for an unknown call id.
CREATE FUNCTION UpdateCallStatus(CallID text, Flag integer) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE CallInfo c SET CallStatusFlag = UpdateCallStatus.Flag WHERE c.CallID = UpdateCallStatus.CallID RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

CREATE FUNCTION DeverDeleteCall(CallID text, Flag integer) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE CallInfo c SET LODFlag = DeverDeleteCall.Flag WHERE c.CallID = DeverDeleteCall.CallID RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

CREATE FUNCTION UpdateCallRating(CallID text, CallRating integer) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE CallInfo c SET CallRating = UpdateCallRating.CallRating WHERE c.CallID = UpdateCallRating.CallID RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

CREATE FUNCTION ManageComments(CallID text, Comments text) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE CallInfo c SET CALL_COMMENT = ManageComments.Comments WHERE c.CallID = ManageComments.CallID RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

-- Puts the tag in the call's first empty tag; 0 when the call has no empty tag left.
CREATE FUNCTION AddTag(CallID text, Tag text) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (
        UPDATE CallInfo c SET
            Tag1 = CASE WHEN coalesce(c.Tag1, '') = '' THEN AddTag.Tag ELSE c.Tag1 END,
            Tag2 = CASE WHEN coalesce(c.Tag1, '') <> '' AND coalesce(c.Tag2, '') = '' THEN AddTag.Tag ELSE c.Tag2 END,
            Tag3 = CASE WHEN coalesce(c.Tag1, '') <> '' AND coalesce(c.Tag2, '') <> '' AND coalesce(c.Tag3, '') = '' THEN AddTag.Tag ELSE c.Tag3 END,
            Tag4 = CASE WHEN coalesce(c.Tag1, '') <> '' AND coalesce(c.Tag2, '') <> '' AND coalesce(c.Tag3, '') <> '' THEN AddTag.Tag ELSE c.Tag4 END
        WHERE c.CallID = AddTag.CallID AND coalesce(c.Tag4, '') = ''
        RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

-- Deletes the calls of a comma-separated list of call ids and returns how many there were.
CREATE FUNCTION DelCallList(CallIDs text) RETURNS integer
LANGUAGE sql AS $$
    WITH deleted AS (DELETE FROM CallInfo c WHERE c.CallID = ANY (SELECT trim(id) FROM unnest(string_to_array(DelCallList.CallIDs, ',')) id) RETURNING 1)
    SELECT count(*)::integer FROM deleted
$$;

CREATE FUNCTION GetCommentById(CallID text) RETURNS text
LANGUAGE sql STABLE AS $$
    SELECT c.CALL_COMMENT FROM CallInfo c WHERE c.CallID = GetCommentById.CallID
$$;

-- Adds a bookmark to a call and marks the call as bookmarked.
CREATE FUNCTION SaveBooks(CallID text, BookMarkPos text, BookMarkText text) RETURNS integer
LANGUAGE sql AS $$
    WITH added AS (INSERT INTO BookMarks (CallID, BookMarkPos, BookMarkText)
                   SELECT c.CallID, SaveBooks.BookMarkPos, SaveBooks.BookMarkText FROM CallInfo c WHERE c.CallID = SaveBooks.CallID
                   RETURNING CallID),
         marked AS (UPDATE CallInfo c SET BookMarkFlag = 1 WHERE c.CallID IN (SELECT a.CallID FROM added a))
    SELECT count(*)::integer FROM added
$$;

CREATE FUNCTION GetBooks(CallID text) RETURNS TABLE (ID integer, CallID text, BookMarkPos text, BookMarkText text)
LANGUAGE sql STABLE AS $$
    SELECT b.ID, b.CallID, b.BookMarkPos, b.BookMarkText FROM BookMarks b WHERE b.CallID = GetBooks.CallID ORDER BY b.ID
$$;

CREATE FUNCTION UpdateBooks(ID integer, BookMarkText text) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE BookMarks b SET BookMarkText = UpdateBooks.BookMarkText WHERE b.ID = UpdateBooks.ID RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

-- Users signed in at a recorder, as the recorders report them, and the recorders' channels.
CREATE TABLE MonitorSignin (
    UserNum integer PRIMARY KEY REFERENCES Users ON DELETE CASCADE,
    UserIP text NOT NULL DEFAULT '',
    SigninPWD text NOT NULL DEFAULT '',
    ROD integer NOT NULL DEFAULT 0,
    POD integer NOT NULL DEFAULT 0,
    SOD bigint NOT NULL DEFAULT 0,
    EOD bigint NOT NULL DEFAULT 0
);

CREATE TABLE Channels (
    ChannelID integer PRIMARY KEY,
    Ext text NOT NULL,
    UserNum integer,
    GroupNum integer,
    ChannelName text NOT NULL DEFAULT '',
    Status integer NOT NULL DEFAULT 0
);

-- The signed-in users of the groups that the user sees.
CREATE FUNCTION GetMonitoringSignin(UserNum integer)
RETURNS TABLE (nLogedUserNum integer, strLogedUserName text, nLogedGroupNum integer, nLogedExt text, strLogedUserIP text,
               strLogedUserPWD text, bLogedUserROD integer, bLogedUserPOD integer, lbogedUserSOD bigint, lbogedUserEOD bigint)
LANGUAGE sql STABLE AS $$
    SELECT u.UserNum, u.UserName, u.GroupNum, u.Ext, s.UserIP, s.SigninPWD, s.ROD, s.POD, s.SOD, s.EOD
    FROM MonitorSignin s JOIN Users u ON u.UserNum = s.UserNum
    WHERE u.GroupNum IN (SELECT t.Param1::integer FROM GetusersTree(GetMonitoringSignin.UserNum, 100, 1, 1) t)
    ORDER BY u.UserNum
$$;

-- The channels that the option string (SQL on CI) selects. The column names are quoted, as the
-- page method hands them on as JSON names.
CREATE FUNCTION GetMonitoringChannels(OptionSTR text)
RETURNS TABLE ("ChannelID" integer, "Ext" text, "ChannelName" text, "UserNum" integer, "UserName" text, "GroupNum" integer, "Status" integer)
LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY EXECUTE 'SELECT CI.ChannelID, CI.Ext, CI.ChannelName, CI.UserNum, A.UserName, CI.GroupNum, CI.Status'
        || ' FROM Channels CI LEFT JOIN Users A ON A.UserNum = CI.UserNum WHERE 1 = 1 ' || coalesce(OptionSTR, '') || ' ORDER BY CI.ChannelID';
END
$$;
