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
    UserID text NOT NULL DEFAULT '',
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

-- QA evaluation forms (surveys), their questions and each question's options with their ratings.
CREATE TABLE Surveys (
    SurveyID serial PRIMARY KEY,
    UserNum integer NOT NULL,
    Title text NOT NULL,
    StartDate date NOT NULL,
    EndDate date NOT NULL,
    ActiveAfterDate integer NOT NULL DEFAULT 0,
    IsShared integer NOT NULL DEFAULT 0,
    IsPublished boolean NOT NULL DEFAULT false
);

CREATE TABLE SurveyQuestions (
    QuestionID serial PRIMARY KEY,
    SurveyID integer NOT NULL REFERENCES Surveys ON DELETE CASCADE,
    Question text NOT NULL,
    QuestionType integer NOT NULL DEFAULT 1,
    DisplayOrder integer NOT NULL DEFAULT 0,
    CommentsField integer NOT NULL DEFAULT 0
);

CREATE TABLE SurveyOptions (
    OptionID serial PRIMARY KEY,
    QuestionID integer NOT NULL REFERENCES SurveyQuestions ON DELETE CASCADE,
    OptionText text NOT NULL,
    OptionRating integer NOT NULL DEFAULT 0
);

-- Evaluations of calls against a form by an evaluator: Status 0 pending, 1 completed. An answer is
-- the id of the chosen option, or text.
CREATE TABLE Evaluations (
    EvalID serial PRIMARY KEY,
    CallID text NOT NULL REFERENCES CallInfo ON DELETE CASCADE,
    SurveyID integer NOT NULL REFERENCES Surveys ON DELETE CASCADE,
    EvaluatorNum integer NOT NULL,
    IsShared boolean NOT NULL DEFAULT false,
    Status integer NOT NULL DEFAULT 0,
    StartDay date NOT NULL DEFAULT current_date,
    EndDay date NOT NULL DEFAULT current_date
);

CREATE TABLE EvaluationAnswers (
    AnswerID serial PRIMARY KEY,
    EvalID integer NOT NULL REFERENCES Evaluations ON DELETE CASCADE,
    QuestionID integer NOT NULL REFERENCES SurveyQuestions ON DELETE CASCADE,
    Answer text NOT NULL DEFAULT ''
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
           CI.LODFlag AS LODFlagIDX, CI.BookMarkFlag AS BookMarkFlagIDX, CI.Direction AS DirectionIDX,
           CASE WHEN EXISTS (SELECT 1 FROM Evaluations e WHERE e.CallID = CI.CallID) THEN 1 ELSE 0 END AS EvalStatusIDX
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

-- One page of a per-user buffer table whose rows have the type of RowType (NULL of the view that
-- filled it), in sidx order (a column of that view; else the buffer's idx) and sord direction.
CREATE FUNCTION BufferPage(RowType anyelement, BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF anyelement
LANGUAGE plpgsql AS $$
DECLARE
    orderBy text := 'idx';
BEGIN
    IF EXISTS (SELECT 1 FROM pg_attribute a WHERE a.attrelid = pg_typeof(RowType)::text::regclass AND a.attname = lower(sidx)) THEN
        orderBy := lower(sidx);
    END IF;
    RETURN QUERY EXECUTE format('SELECT * FROM %I ORDER BY %I %s, idx LIMIT $1 OFFSET $2', BufferName, orderBy,
                                CASE WHEN lower(sord) = 'desc' THEN 'DESC' ELSE 'ASC' END)
        USING rows, (page - 1) * rows;
END
$$;

CREATE FUNCTION FindCalls_GetData(BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF CallRows
LANGUAGE sql AS $$
    SELECT * FROM BufferPage(NULL::CallRows, BufferName, sidx, sord, page, rows)
$$;

CREATE FUNCTION FindCalls_GetDataPaging(BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF CallRows
LANGUAGE sql AS $$
    SELECT * FROM BufferPage(NULL::CallRows, BufferName, sidx, sord, page, rows)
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

-- The values of a list sent as <Items><Item>value</Item>...</Items>, in order.
CREATE FUNCTION XmlItems(Items text) RETURNS TABLE (n bigint, item text)
LANGUAGE sql IMMUTABLE AS $$
    SELECT t.n, coalesce(t.item, '') FROM XMLTABLE('/Items/Item' PASSING CAST(XmlItems.Items AS xml) COLUMNS n FOR ORDINALITY, item text PATH '.') t
$$;

-- Creates a form (SurveyID empty or 0) or changes one, and returns its id.
CREATE FUNCTION SaveEvaluationForm(UserNum integer, Title text, StartDate text, EndDate text, ActiveAfterDate integer, IsShared integer,
                                   SurveyID text) RETURNS integer
LANGUAGE plpgsql AS $$
DECLARE
    id integer := nullif(nullif(SurveyID, ''), '0')::integer;
BEGIN
    IF id IS NULL THEN
        INSERT INTO Surveys (UserNum, Title, StartDate, EndDate, ActiveAfterDate, IsShared)
        VALUES (SaveEvaluationForm.UserNum, SaveEvaluationForm.Title, nullif(StartDate, '')::date, nullif(EndDate, '')::date,
                SaveEvaluationForm.ActiveAfterDate, SaveEvaluationForm.IsShared)
        RETURNING Surveys.SurveyID INTO id;
    ELSE
        UPDATE Surveys s SET Title = SaveEvaluationForm.Title, StartDate = nullif(SaveEvaluationForm.StartDate, '')::date,
            EndDate = nullif(SaveEvaluationForm.EndDate, '')::date, ActiveAfterDate = SaveEvaluationForm.ActiveAfterDate,
            IsShared = SaveEvaluationForm.IsShared
        WHERE s.SurveyID = id;
    END IF;
    RETURN id;
END
$$;

-- Adds a question with its options (UpdateQID empty or 0) or replaces one, and returns its id.
CREATE FUNCTION SaveEvaluationQuestion(UserNum integer, Question text, QuestionType integer, DisplayOrder integer, CommentsField text,
                                       OptionText text, OptionsRating text, SurveyID integer, UpdateQID text) RETURNS integer
LANGUAGE plpgsql AS $$
DECLARE
    id integer := nullif(nullif(UpdateQID, ''), '0')::integer;
    comments integer := CASE WHEN lower(CommentsField) IN ('1', 'true') THEN 1 ELSE 0 END;
BEGIN
    IF id IS NULL THEN
        INSERT INTO SurveyQuestions (SurveyID, Question, QuestionType, DisplayOrder, CommentsField)
        VALUES (SaveEvaluationQuestion.SurveyID, SaveEvaluationQuestion.Question, SaveEvaluationQuestion.QuestionType,
                SaveEvaluationQuestion.DisplayOrder, comments)
        RETURNING SurveyQuestions.QuestionID INTO id;
    ELSE
        UPDATE SurveyQuestions q SET Question = SaveEvaluationQuestion.Question, QuestionType = SaveEvaluationQuestion.QuestionType,
            DisplayOrder = SaveEvaluationQuestion.DisplayOrder, CommentsField = comments
        WHERE q.QuestionID = id;
        DELETE FROM SurveyOptions o WHERE o.QuestionID = id;
    END IF;
    INSERT INTO SurveyOptions (QuestionID, OptionText, OptionRating)
    SELECT id, t.item, coalesce(nullif(r.item, ''), '0')::integer
    FROM XmlItems(OptionText) t LEFT JOIN XmlItems(OptionsRating) r ON r.n = t.n
    ORDER BY t.n;
    RETURN id;
END
$$;

CREATE FUNCTION DeleteEvaluationQuestion(QuestionID integer, SurveyID integer) RETURNS integer
LANGUAGE sql AS $$
    WITH deleted AS (DELETE FROM SurveyQuestions q WHERE q.QuestionID = DeleteEvaluationQuestion.QuestionID
                     AND q.SurveyID = DeleteEvaluationQuestion.SurveyID RETURNING 1)
    SELECT count(*)::integer FROM deleted
$$;

-- A form's total score: the best rating of each of its questions, added.
CREATE FUNCTION SurveyScore(SurveyID integer) RETURNS integer
LANGUAGE sql STABLE AS $$
    SELECT coalesce(sum(best), 0)::integer FROM (
        SELECT max(o.OptionRating) AS best FROM SurveyQuestions q JOIN SurveyOptions o ON o.QuestionID = q.QuestionID
        WHERE q.SurveyID = SurveyScore.SurveyID GROUP BY q.QuestionID) b
$$;

-- A form as the form list shows it; its idx is the form's id.
CREATE VIEW SurveyRows AS
    SELECT s.SurveyID AS idx, s.Title AS TitleIDX,
           (SELECT count(*) FROM SurveyQuestions q WHERE q.SurveyID = s.SurveyID)::integer AS QUESTIONIDX,
           SurveyScore(s.SurveyID) AS ScoreIDX, s.StartDate AS StartOnIDX, s.EndDate AS ExpireOnIDX, s.IsPublished AS PublishIDX
    FROM Surveys s;

-- Puts every form into the caller's buffer table and returns their number.
CREATE FUNCTION ListSurveyList(BufferName text) RETURNS integer
LANGUAGE plpgsql AS $$
DECLARE
    forms integer;
BEGIN
    EXECUTE format('DROP TABLE IF EXISTS %I', BufferName);
    EXECUTE format('CREATE TABLE %I AS SELECT * FROM SurveyRows', BufferName);
    EXECUTE format('SELECT count(*) FROM %I', BufferName) INTO forms;
    RETURN forms;
END
$$;

CREATE FUNCTION SurveyList_GetData(BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF SurveyRows
LANGUAGE sql AS $$
    SELECT * FROM BufferPage(NULL::SurveyRows, BufferName, sidx, sord, page, rows)
$$;

CREATE FUNCTION SurveyList_GetDataPaging(BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF SurveyRows
LANGUAGE sql AS $$
    SELECT * FROM BufferPage(NULL::SurveyRows, BufferName, sidx, sord, page, rows)
$$;

CREATE FUNCTION PublishQAEvaluationForm(SurveyID integer) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE Surveys s SET IsPublished = true WHERE s.SurveyID = PublishQAEvaluationForm.SurveyID RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

CREATE FUNCTION DeleteQAEvaluationForm(SurveyID integer) RETURNS integer
LANGUAGE sql AS $$
    WITH deleted AS (DELETE FROM Surveys s WHERE s.SurveyID = DeleteQAEvaluationForm.SurveyID RETURNING 1)
    SELECT count(*)::integer FROM deleted
$$;

-- The form, its questions in display order, a question's options and an evaluation's answers to a
-- question. The column names are quoted, as the page methods hand them on as JSON names.
CREATE FUNCTION GetSurveyInfo(SurveyID integer)
RETURNS TABLE ("SurveyID" integer, "Title" text, "StartDate" date, "EndDate" date, "ActiveAfterDate" integer, "IsShared" integer,
               "IsPublished" boolean, "UserNum" integer)
LANGUAGE sql STABLE AS $$
    SELECT s.SurveyID, s.Title, s.StartDate, s.EndDate, s.ActiveAfterDate, s.IsShared, s.IsPublished, s.UserNum
    FROM Surveys s WHERE s.SurveyID = GetSurveyInfo.SurveyID
$$;

CREATE FUNCTION GetSurveyQuestionsInfo(SurveyID integer)
RETURNS TABLE ("QuestionID" integer, "SurveyID" integer, "Question" text, "QuestionType" integer, "DisplayOrder" integer, "CommentsField" integer)
LANGUAGE sql STABLE AS $$
    SELECT q.QuestionID, q.SurveyID, q.Question, q.QuestionType, q.DisplayOrder, q.CommentsField
    FROM SurveyQuestions q WHERE q.SurveyID = GetSurveyQuestionsInfo.SurveyID ORDER BY q.DisplayOrder, q.QuestionID
$$;

CREATE FUNCTION GetOptionQuestionsInfo(QuestionID integer)
RETURNS TABLE ("OptionID" integer, "QuestionID" integer, "OptionText" text, "OptionRating" integer)
LANGUAGE sql STABLE AS $$
    SELECT o.OptionID, o.QuestionID, o.OptionText, o.OptionRating FROM SurveyOptions o WHERE o.QuestionID = GetOptionQuestionsInfo.QuestionID
    ORDER BY o.OptionID
$$;

CREATE FUNCTION GetOptionQuestionsAnswerInfo(QuestionID integer, EvalID integer)
RETURNS TABLE ("AnswerID" integer, "EvalID" integer, "QuestionID" integer, "Answer" text, "OptionRating" integer)
LANGUAGE sql STABLE AS $$
    SELECT a.AnswerID, a.EvalID, a.QuestionID, a.Answer, o.OptionRating
    FROM EvaluationAnswers a LEFT JOIN SurveyOptions o ON o.QuestionID = a.QuestionID AND o.OptionID::text = a.Answer
    WHERE a.QuestionID = GetOptionQuestionsAnswerInfo.QuestionID AND a.EvalID = GetOptionQuestionsAnswerInfo.EvalID
    ORDER BY a.AnswerID
$$;

-- Every form for UserNum 0, else the forms the user made.
CREATE FUNCTION GetSurveyListDropDownList(UserNum integer) RETURNS TABLE ("SurveyID" integer, "Title" text)
LANGUAGE sql STABLE AS $$
    SELECT s.SurveyID, s.Title FROM Surveys s
    WHERE GetSurveyListDropDownList.UserNum = 0 OR s.UserNum = GetSurveyListDropDownList.UserNum
    ORDER BY s.Title, s.SurveyID
$$;

-- Puts a call under a form for the user to evaluate and returns the evaluation's id.
CREATE FUNCTION AddCallToEvaluations(CallID text, SurveyID integer, IsShared text, UserNum integer) RETURNS integer
LANGUAGE sql AS $$
    INSERT INTO Evaluations (CallID, SurveyID, EvaluatorNum, IsShared)
    VALUES (AddCallToEvaluations.CallID, AddCallToEvaluations.SurveyID, AddCallToEvaluations.UserNum, lower(IsShared) IN ('1', 'true'))
    RETURNING EvalID
$$;

-- Each returns the number of evaluations it changed.
CREATE FUNCTION CompleteEvaluations(EvalIDs text, UserNum integer) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE Evaluations e SET Status = 1, EndDay = current_date
                     WHERE e.EvalID IN (SELECT i.item::integer FROM XmlItems(EvalIDs) i) RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

CREATE FUNCTION ShareEvaluations(EvalIDs text, ShareFlag integer, UserNum integer) RETURNS integer
LANGUAGE sql AS $$
    WITH changed AS (UPDATE Evaluations e SET IsShared = ShareEvaluations.ShareFlag <> 0
                     WHERE e.EvalID IN (SELECT i.item::integer FROM XmlItems(EvalIDs) i) RETURNING 1)
    SELECT count(*)::integer FROM changed
$$;

CREATE FUNCTION DeleteEvaluations(EvalIDs text) RETURNS integer
LANGUAGE sql AS $$
    WITH deleted AS (DELETE FROM Evaluations e WHERE e.EvalID IN (SELECT i.item::integer FROM XmlItems(EvalIDs) i) RETURNING 1)
    SELECT count(*)::integer FROM deleted
$$;

-- Removes the answers of the evaluations named for removal, then stores each answer to its question
-- in its evaluation (the three lists go together), and returns the number stored.
CREATE FUNCTION SaveEvaluationAnswers(Answers text, Questions text, EvalIDs text, DelAnsEvalIDs text, UserNum integer) RETURNS integer
LANGUAGE sql AS $$
    DELETE FROM EvaluationAnswers a WHERE a.EvalID IN (SELECT d.item::integer FROM XmlItems(DelAnsEvalIDs) d WHERE d.item <> '');
    WITH added AS (
        INSERT INTO EvaluationAnswers (EvalID, QuestionID, Answer)
        SELECT e.item::integer, q.item::integer, a.item
        FROM XmlItems(Answers) a JOIN XmlItems(Questions) q ON q.n = a.n JOIN XmlItems(EvalIDs) e ON e.n = a.n
        RETURNING 1)
    SELECT count(*)::integer FROM added
$$;

-- An evaluation as the evaluation list shows it; its idx is the evaluation's id. The obtained score
-- adds up the ratings of the chosen options, the total score is the form's.
CREATE VIEW EvalRows AS
    SELECT e.EvalID AS idx, c.CallID AS CallIDIDX, c.UserNameIDX, c.GroupNameIDX, c.ExtIDX, c.ExtNameIDX, c.CallTimeIDX, c.CallDurationIDX,
           c.AudioFileNameIDX, c.VideoFileNameIDX, c.StartDayIDX, c.StartTimeIDX, c.RecorderIPIDX, c.PlayServerPortIDX,
           c.RecorderIPIDX AS RecorderNameIDX, e.EvalID AS EVALUATIONIDX, e.EvaluatorNum AS EVALUATORIDX, ev.UserName AS EVALUATORNAMEIDX,
           e.StartDay AS EStartDayIDX, e.EndDay AS EEndDayIDX, e.IsShared AS IsSharedIDX, e.SurveyID AS SURVEYIDX, s.Title AS SURVEYNAMEIDX,
           (SELECT count(DISTINCT a.QuestionID) FROM EvaluationAnswers a WHERE a.EvalID = e.EvalID)::integer AS QANSWERCOUNTIDX,
           (SELECT count(*) FROM SurveyQuestions q WHERE q.SurveyID = e.SurveyID)::integer AS QCOUNTIDX,
           (SELECT coalesce(sum(o.OptionRating), 0) FROM EvaluationAnswers a
            JOIN SurveyOptions o ON o.QuestionID = a.QuestionID AND o.OptionID::text = a.Answer WHERE a.EvalID = e.EvalID)::integer AS OSCORECOUNTIDX,
           SurveyScore(e.SurveyID) AS TSCORECOUNTIDX,
           e.Status, c.UserNum, c.GroupNum, c.Ext, c.StartTime
    FROM Evaluations e
    JOIN CallRows c ON c.CallID = e.CallID
    JOIN Surveys s ON s.SurveyID = e.SurveyID
    LEFT JOIN Users ev ON ev.UserNum = e.EvaluatorNum;

-- Puts the evaluations that match into the caller's buffer table, at most TotalCount of them, and
-- returns their number. Empty dates and 0 for the form, agent or scores leave that filter out;
-- EvaluationType 1 keeps the shared evaluations, 2 the others; an AgentRestrict other than 0 keeps
-- the evaluations of that agent's calls. OptionSTR is SQL on CI joined to the query.
CREATE FUNCTION CreateEvalList(BufferName text, StartDate text, EndDate text, TotalCount integer, SurveyFormID integer,
                               EvaluationType text, AgentID integer, EvalStatus integer, MinScore integer, MaxScore integer,
                               AgentRestrict text, OptionSTR text) RETURNS integer
LANGUAGE plpgsql AS $$
DECLARE
    matches integer;
BEGIN
    EXECUTE format('DROP TABLE IF EXISTS %I', BufferName);
    EXECUTE format('CREATE TABLE %I AS SELECT * FROM EvalRows LIMIT 0', BufferName);
    EXECUTE format('INSERT INTO %I SELECT * FROM EvalRows CI', BufferName)
        || ' WHERE CI.Status = $1 AND ($2 IS NULL OR CI.EStartDayIDX >= $2) AND ($3 IS NULL OR CI.EStartDayIDX <= $3)'
        || ' AND ($4 = 0 OR CI.SURVEYIDX = $4) AND ($5 = 0 OR CI.UserNum = $5) AND ($6 = 0 OR CI.UserNum = $6)'
        || ' AND ($7 = 0 AND $8 = 0 OR CI.OSCORECOUNTIDX BETWEEN $7 AND $8)'
        || ' AND ($9 NOT IN (''1'', ''2'') OR CI.IsSharedIDX = ($9 = ''1'')) '
        || coalesce(OptionSTR, '') || ' ORDER BY CI.idx DESC LIMIT $10'
        USING EvalStatus, nullif(StartDate, '')::date, nullif(EndDate, '')::date, SurveyFormID, AgentID,
              coalesce(nullif(AgentRestrict, ''), '0')::integer, MinScore, MaxScore, coalesce(EvaluationType, ''), TotalCount;
    EXECUTE format('SELECT count(*) FROM %I', BufferName) INTO matches;
    RETURN matches;
END
$$;

CREATE FUNCTION GetEvalList(BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF EvalRows
LANGUAGE sql AS $$
    SELECT * FROM BufferPage(NULL::EvalRows, BufferName, sidx, sord, page, rows)
$$;

CREATE FUNCTION GetEvalListPaging(BufferName text, sidx text, sord text, page integer, rows integer) RETURNS SETOF EvalRows
LANGUAGE sql AS $$
    SELECT * FROM BufferPage(NULL::EvalRows, BufferName, sidx, sord, page, rows)
$$;

-- What the T-SQL fragments of the report code use: + joining strings, ISNULL, CONVERT(VARCHAR, x)
-- (VARCHAR is a column of the report queries' outer row, see ReportQuery) and the dbo helpers.
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

CREATE FUNCTION isnull(text, text) RETURNS text
LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;

CREATE FUNCTION isnull(text, integer) RETURNS text
LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2::text) $$;

CREATE FUNCTION convert(text, anyelement) RETURNS text
LANGUAGE sql IMMUTABLE AS $$ SELECT $2::text $$;

-- The day of the week of a yyyyMMdd... start time, 1 for Sunday to 7 for Saturday.
CREATE FUNCTION dbo.fn_getWeekDay(StartTime text) RETURNS integer
LANGUAGE sql IMMUTABLE AS $$ SELECT extract(dow FROM to_date(substr(StartTime, 1, 8), 'YYYYMMDD'))::integer + 1 $$;

-- A user name as reports show it; no user here is a hidden default one.
CREATE FUNCTION dbo.fn_HideDefUser(UserName text) RETURNS text
LANGUAGE sql IMMUTABLE AS $$ SELECT UserName $$;

-- A report query: the select list, the calls of the day range ($1, $2 as yyyyMMdd) with the given
-- time range, duration and option fragments and the flag filters ($3 call status bits, $4 LOD,
-- $5 rating, $6 direction, $7 answered, $8 bookmark; 0 for any), and the grouping fragments.
CREATE FUNCTION ReportQuery(SelectList text, TimeRange text, Duration text, OptionSTR text, GroupList text, OrderList text) RETURNS text
LANGUAGE sql IMMUTABLE AS $$
    SELECT 'SELECT r.* FROM (SELECT NULL::text AS varchar) tsql, LATERAL (SELECT ' || SelectList
        || ' FROM CallInfo CI LEFT JOIN Users A ON A.UserNum = CI.UserNum LEFT JOIN Groups G ON G.GroupNum = CI.GroupNum'
        || ' LEFT JOIN ExtInfo EI ON EI.Ext = CI.Ext'
        || ' WHERE SUBSTRING(CI.StartTime, 1, 8) BETWEEN $1 AND $2 ' || coalesce(TimeRange, '') || ' ' || coalesce(Duration, '') || ' '
        || coalesce(OptionSTR, '')
        || ' AND ($3 = 0 OR CI.CallStatusFlag & $3 = $3) AND ($4 = 0 OR CI.LODFlag = 1) AND ($5 = 0 OR CI.CallRating = $5)'
        || ' AND ($6 = 0 OR CI.Direction = $6) AND ($7 = 0 OR CI.Answered = CASE WHEN $7 = 1 THEN 1 ELSE 0 END) AND ($8 = 0 OR CI.BookMarkFlag = 1)'
        || CASE WHEN trim(coalesce(GroupList, '')) IN ('', ',') THEN '' ELSE ' GROUP BY ' || regexp_replace(GroupList, ',\s*$', '') END
        || ' ORDER BY ' || OrderList || ') r'
$$;

-- Calls, counted, with their total and average duration (ms), per key and year, month and day.
CREATE FUNCTION sp_GetReport(selectKey text, selectYear text, selectMonth text, selectDay text, FromDate text, ToDate text, TimeRange text,
                             Duration text, groupKey text, groupYear text, groupMonth text, groupDay text, OptionSTR text,
                             CallStatusFlag integer DEFAULT 0, LODFlag integer DEFAULT 0, RatingLevel integer DEFAULT 0,
                             CallDirection integer DEFAULT 0, CallAnswered integer DEFAULT 0, BookMarkFlag integer DEFAULT 0)
RETURNS TABLE ("Key" text, "Year" integer, "Month" integer, "Day" integer, "Count" bigint, "Total" bigint, "Avg" bigint)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE ReportQuery(
        '(' || selectKey || ')::text, CAST(' || selectYear || ' AS integer), CAST(' || selectMonth || ' AS integer), CAST(' || selectDay
            || ' AS integer), count(*), sum(CI.Duration)::bigint, (sum(CI.Duration) / count(*))::bigint',
        TimeRange, Duration, OptionSTR, coalesce(groupKey, '') || coalesce(groupYear, '') || coalesce(groupMonth, '') || coalesce(groupDay, ''),
        '2, 3, 4, 1')
        USING FromDate, ToDate, coalesce(CallStatusFlag, 0), coalesce(LODFlag, 0), coalesce(RatingLevel, 0), coalesce(CallDirection, 0),
              coalesce(CallAnswered, 0), coalesce(BookMarkFlag, 0);
END
$$;

-- As sp_GetReport, per hour of the day as well.
CREATE FUNCTION sp_GetHourlyReport(selectKey text, selectYear text, selectMonth text, selectDay text, FromDate text, ToDate text, TimeRange text,
                                   Duration text, groupKey text, groupYear text, groupMonth text, groupDay text, OptionSTR text,
                                   CallStatusFlag integer DEFAULT 0, LODFlag integer DEFAULT 0, RatingLevel integer DEFAULT 0,
                                   CallDirection integer DEFAULT 0, CallAnswered integer DEFAULT 0, BookMarkFlag integer DEFAULT 0)
RETURNS TABLE ("Key" text, "Year" integer, "Month" integer, "Day" integer, "CallHour" integer, "Count" bigint, "Total" bigint, "Avg" bigint)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE ReportQuery(
        '(' || selectKey || ')::text, CAST(' || selectYear || ' AS integer), CAST(' || selectMonth || ' AS integer), CAST(' || selectDay
            || ' AS integer), CAST(SUBSTRING(CI.StartTime, 9, 2) AS integer), count(*), sum(CI.Duration)::bigint, (sum(CI.Duration) / count(*))::bigint',
        TimeRange, Duration, OptionSTR,
        regexp_replace(coalesce(groupKey, '') || coalesce(groupYear, '') || coalesce(groupMonth, '') || coalesce(groupDay, ''), ',\s*$', '')
            || ', SUBSTRING(CI.StartTime, 9, 2)',
        '2, 3, 4, 5, 1')
        USING FromDate, ToDate, coalesce(CallStatusFlag, 0), coalesce(LODFlag, 0), coalesce(RatingLevel, 0), coalesce(CallDirection, 0),
              coalesce(CallAnswered, 0), coalesce(BookMarkFlag, 0);
END
$$;

-- The calls behind a report, one a row, with the report's key and day.
CREATE FUNCTION sp_GetDetailReport(selectKey text, selectDay text, FromDate text, ToDate text, TimeRange text, Duration text, OptionSTR text,
                                   CallStatusFlag integer DEFAULT 0, LODFlag integer DEFAULT 0, RatingLevel integer DEFAULT 0,
                                   CallDirection integer DEFAULT 0, CallAnswered integer DEFAULT 0, BookMarkFlag integer DEFAULT 0)
RETURNS TABLE ("Key" text, "CallID" text, "UserName" text, "GroupName" text, "ChannelName" text, "Ext" text, "StartTime" text,
               "Duration" bigint, "Day" integer)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE ReportQuery(
        '(' || selectKey || ')::text, CI.CallID, A.UserName, G.GroupName, EI.ExtName, CI.Ext, CI.StartTime, CI.Duration::bigint, CAST('
            || selectDay || ' AS integer)',
        TimeRange, Duration, OptionSTR, '', 'CI.StartTime, CI.CallID')
        USING FromDate, ToDate, coalesce(CallStatusFlag, 0), coalesce(LODFlag, 0), coalesce(RatingLevel, 0), coalesce(CallDirection, 0),
              coalesce(CallAnswered, 0), coalesce(BookMarkFlag, 0);
END
$$;

-- The custom report's call details.
CREATE FUNCTION sp_CustomReports(FromDate text, ToDate text, TimeRange text, Duration text, OptionSTR text)
RETURNS TABLE ("GroupName" text, "UserName" text, "Duration" text, "Ext" text, "FileName" text, "StartTime" text, "Time" text,
               "CALL_COMMENT" text, "ExtName" text, "Called" text, "CallTag" text, "ROD_CustName" text, "ROD_CustNum" text,
               "ROD_CustInfo2" text, "ROD_CustInfo3" text, "ROD_CustInfo4" text, "ANI_NAME" text, "ANI_PH" text, "ANI_DETAILS" text,
               "Bookmarks" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE ReportQuery(
        'G.GroupName, dbo.fn_HideDefUser(A.UserName), dbo.fn_IntToTimeFix(CI.Duration / 1000), CI.Ext, CI.FileName, LEFT(CI.StartTime, 8),'
            || ' RIGHT(CI.StartTime, 6), CI.CALL_COMMENT, EI.ExtName, CI.CalledID,'
            || ' concat_ws(''/'', nullif(CI.Tag1, ''''), nullif(CI.Tag2, ''''), nullif(CI.Tag3, ''''), nullif(CI.Tag4, '''')),'
            || ' CI.CustName, CI.CustNum, CI.CustInfo2, CI.CustInfo3, CI.CustInfo4, CI.ANI_NAME, CI.ANI_PH, CI.ANI_DETAILS, dbo.BOOKMARKSFUNC(CI.CallID)',
        TimeRange, Duration, OptionSTR, '', 'CI.StartTime, CI.CallID')
        USING FromDate, ToDate, 0, 0, 0, 0, 0, 0;
END
$$;

-- One row per answered question of the completed evaluations that match: the question's obtained
-- score and its best score. Empty dates and 0 for the form or scores leave that filter out;
-- EvaluationType 1 keeps the shared evaluations, 2 the others; an Evaluator other than 0 keeps the
-- evaluations of that agent's calls. optionSTR is SQL on CI joined to the query.
CREATE FUNCTION sp_GetEvalReport(BUF_Name text, s_Date text, e_Date text, EvaluationType text, SurveyFormId integer, MinScore integer,
                                 MaxScore integer, Evaluator text, optionSTR text)
RETURNS TABLE ("UserNameIDX" text, "GroupNameIDX" text, "ExtIDX" text, "ExtNameIDX" text, "EVALUATORNAMEIDX" text, "EVALUATIONIDX" integer,
               "EEndDayIDX" date, "IsSharedIDX" boolean, "QScoreIDX" integer, "QOScoreIDX" integer, "QIDIDX" integer, "QuestionIDX" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE 'SELECT CI.UserNameIDX, CI.GroupNameIDX, CI.ExtIDX, CI.ExtNameIDX, CI.EVALUATORNAMEIDX, CI.EVALUATIONIDX, CI.EEndDayIDX,'
        || ' CI.IsSharedIDX, coalesce(o.OptionRating, 0), (SELECT coalesce(max(b.OptionRating), 0) FROM SurveyOptions b WHERE b.QuestionID = q.QuestionID),'
        || ' q.QuestionID, q.Question'
        || ' FROM EvalRows CI JOIN EvaluationAnswers a ON a.EvalID = CI.EVALUATIONIDX JOIN SurveyQuestions q ON q.QuestionID = a.QuestionID'
        || ' LEFT JOIN SurveyOptions o ON o.QuestionID = a.QuestionID AND o.OptionID::text = a.Answer'
        || ' WHERE CI.Status = 1 AND ($1 IS NULL OR CI.EEndDayIDX >= $1) AND ($2 IS NULL OR CI.EEndDayIDX <= $2)'
        || ' AND ($3 = 0 OR CI.SURVEYIDX = $3) AND ($4 = 0 AND $5 = 0 OR CI.OSCORECOUNTIDX BETWEEN $4 AND $5)'
        || ' AND ($6 NOT IN (''1'', ''2'') OR CI.IsSharedIDX = ($6 = ''1'')) AND ($7 = 0 OR CI.UserNum = $7) '
        || coalesce(optionSTR, '') || ' ORDER BY CI.EVALUATIONIDX, q.DisplayOrder, q.QuestionID'
        USING to_date(nullif(s_Date, ''), 'YYYYMMDD'), to_date(nullif(e_Date, ''), 'YYYYMMDD'), SurveyFormId, MinScore, MaxScore,
              coalesce(EvaluationType, ''), coalesce(nullif(Evaluator, ''), '0')::integer;
END
$$;
