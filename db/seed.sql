-- The smallest data a new site needs: one group and one user with every permission.
INSERT INTO Groups (GroupNum, GroupName, ParentGroup, Depth) VALUES (1, 'Support', 1000, 1);
INSERT INTO Users (UserNum, UserName, Password, GroupNum, Ext, Email, UserType, Status, Search, SearchRest, Monitor, Reports,
                   Evaluation, EvalReports, SavCall)
VALUES (1, 'supervisor', 'Super@123', 1, '100', 'supervisor@localhost', 1, 1, 1, 1, 1, 1, 1, 1, 1);
