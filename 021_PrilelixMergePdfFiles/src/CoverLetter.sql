-- The cover letter's lines, read by MergeWorkerFunctions.CreateCoverLetterWordDoc in LineNumber order,
-- one paragraph each. LetterID is the letter's key, e.g. 'D7MN55FNQJ5KJBEBHK4J'.
CREATE TABLE CoverLetterLines
(
    LetterID    varchar(20)   NOT NULL,
    LineNumber  int           NOT NULL,
    LineText    nvarchar(max) NOT NULL,
    PRIMARY KEY (LetterID, LineNumber)
);
