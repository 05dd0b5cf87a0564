-- PlotLine core database script for MariaDB 10.11: the database `dbo`, its tables, the lookup
-- seed rows and the stored procedures the repositories call. It can be run again: tables and
-- seed rows already there are kept, and procedures are replaced.
-- Setup: sudo mariadb < database/core.sql

CREATE DATABASE IF NOT EXISTS dbo CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE USER IF NOT EXISTS 'plotline'@'localhost' IDENTIFIED BY 'plotline';
GRANT ALL PRIVILEGES ON dbo.* TO 'plotline'@'localhost';
USE dbo;

-- ---------------------------------------------------------------------------------------------
-- Lookup tables
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS RevisionStatuses (
    RevisionStatusID INT AUTO_INCREMENT PRIMARY KEY,
    StatusName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS TimeModes (
    TimeModeID INT AUTO_INCREMENT PRIMARY KEY,
    TimeModeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS DurationUnits (
    DurationUnitID INT AUTO_INCREMENT PRIMARY KEY,
    UnitName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS TimeConfidences (
    TimeConfidenceID INT AUTO_INCREMENT PRIMARY KEY,
    TimeConfidenceName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ScenePurposeTypes (
    ScenePurposeTypeID INT AUTO_INCREMENT PRIMARY KEY,
    PurposeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS LocationTypes (
    LocationTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS PlotLineTypes (
    PlotLineTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ThreadTypes (
    ThreadTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ThreadStatuses (
    ThreadStatusID INT AUTO_INCREMENT PRIMARY KEY,
    StatusName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ThreadEventTypes (
    ThreadEventTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS CharacterRoleInSceneTypes (
    CharacterRoleInSceneTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS PresenceTypes (
    PresenceTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS RelationshipCategories (
    RelationshipCategoryID INT AUTO_INCREMENT PRIMARY KEY,
    CategoryName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS RelationshipTypes (
    RelationshipTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    RelationshipCategoryID INT NOT NULL REFERENCES RelationshipCategories (RelationshipCategoryID),
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS RelationshipStates (
    RelationshipStateID INT AUTO_INCREMENT PRIMARY KEY,
    StateName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS CharacterAttributeTypes (
    CharacterAttributeTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS KnowledgeStates (
    KnowledgeStateID INT AUTO_INCREMENT PRIMARY KEY,
    StateName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS GenreMetricPresets (
    PresetKey VARCHAR(50) NOT NULL PRIMARY KEY,
    PresetName VARCHAR(100) NOT NULL,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS GenreMetricPresetMetrics (
    PresetKey VARCHAR(50) NOT NULL,
    MetricName VARCHAR(100) NOT NULL,
    Description VARCHAR(500) NULL,
    MinValue INT NOT NULL DEFAULT 1,
    `MaxValue` INT NOT NULL DEFAULT 10,
    DefaultValue INT NOT NULL DEFAULT 5,
    SortOrder INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PresetKey, MetricName),
    FOREIGN KEY (PresetKey) REFERENCES GenreMetricPresets (PresetKey)
) ENGINE = InnoDB;

-- ---------------------------------------------------------------------------------------------
-- Projects, books, chapters, scenes
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS Projects (
    ProjectID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectName VARCHAR(200) NOT NULL,
    Description TEXT NULL,
    GenreMetricPresetKey VARCHAR(50) NULL,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    INDEX IX_Projects_Name (IsArchived, ProjectName)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS SceneMetricTypes (
    MetricTypeID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    MetricName VARCHAR(100) NOT NULL,
    Description VARCHAR(500) NULL,
    MinValue INT NOT NULL,
    `MaxValue` INT NOT NULL,
    DefaultValue INT NOT NULL,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    UNIQUE (ProjectID, MetricName),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Books (
    BookID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    BookTitle VARCHAR(200) NOT NULL,
    BookNumber INT NOT NULL,
    SortOrder INT NOT NULL DEFAULT 0,
    Description TEXT NULL,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    INDEX IX_Books_Project (ProjectID, SortOrder),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Chapters (
    ChapterID INT AUTO_INCREMENT PRIMARY KEY,
    BookID INT NOT NULL,
    ChapterNumber DECIMAL(9,2) NOT NULL,
    ChapterTitle VARCHAR(200) NOT NULL,
    Summary TEXT NULL,
    RevisionStatusID INT NOT NULL,
    SortOrder INT NOT NULL DEFAULT 0,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    INDEX IX_Chapters_Book (BookID, SortOrder),
    FOREIGN KEY (BookID) REFERENCES Books (BookID),
    FOREIGN KEY (RevisionStatusID) REFERENCES RevisionStatuses (RevisionStatusID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Locations (
    LocationID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    ParentLocationID INT NULL,
    LocationName VARCHAR(200) NOT NULL,
    LocationTypeID INT NULL,
    Description TEXT NULL,
    ShowInQuickAddBar TINYINT(1) NOT NULL DEFAULT 0,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    INDEX IX_Locations_Project (ProjectID, ParentLocationID),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (ParentLocationID) REFERENCES Locations (LocationID),
    FOREIGN KEY (LocationTypeID) REFERENCES LocationTypes (LocationTypeID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Scenes (
    SceneID INT AUTO_INCREMENT PRIMARY KEY,
    ChapterID INT NOT NULL,
    SceneNumber DECIMAL(9,2) NOT NULL,
    SortOrder INT NOT NULL DEFAULT 0,
    SceneTitle VARCHAR(200) NOT NULL,
    Summary TEXT NULL,
    TimeModeID INT NOT NULL,
    StartDateTime DATETIME NULL,
    EndDateTime DATETIME NULL,
    DurationAmount DECIMAL(10,2) NULL,
    DurationUnitID INT NULL,
    RelativeTimeText VARCHAR(200) NULL,
    TimeConfidenceID INT NOT NULL,
    ScenePurposeNotes TEXT NULL,
    SceneOutcomeNotes TEXT NULL,
    RevisionStatusID INT NOT NULL,
    PrimaryLocationID INT NULL,
    POVCharacterID INT NULL,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    UpdatedDate DATETIME(6) NULL,
    INDEX IX_Scenes_Chapter (ChapterID, SortOrder),
    FOREIGN KEY (ChapterID) REFERENCES Chapters (ChapterID),
    FOREIGN KEY (TimeModeID) REFERENCES TimeModes (TimeModeID),
    FOREIGN KEY (DurationUnitID) REFERENCES DurationUnits (DurationUnitID),
    FOREIGN KEY (TimeConfidenceID) REFERENCES TimeConfidences (TimeConfidenceID),
    FOREIGN KEY (RevisionStatusID) REFERENCES RevisionStatuses (RevisionStatusID),
    FOREIGN KEY (PrimaryLocationID) REFERENCES Locations (LocationID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS SceneMetricValues (
    SceneID INT NOT NULL,
    MetricTypeID INT NOT NULL,
    Value INT NULL,
    Notes VARCHAR(1000) NULL,
    UpdatedDate DATETIME(6) NULL,
    PRIMARY KEY (SceneID, MetricTypeID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (MetricTypeID) REFERENCES SceneMetricTypes (MetricTypeID)
) ENGINE = InnoDB;

-- ---------------------------------------------------------------------------------------------
-- Characters, their scene appearances and relationships
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS Characters (
    CharacterID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    CharacterName VARCHAR(200) NOT NULL,
    ShortName VARCHAR(100) NULL,
    Sex VARCHAR(50) NULL,
    BirthDate DATE NULL,
    AgeAtSeriesStart INT NULL,
    AgeReferenceSceneID INT NULL,
    Height VARCHAR(50) NULL,
    EyeColour VARCHAR(50) NULL,
    CharacterImportance TINYINT NULL,
    ShowInQuickAddBar TINYINT(1) NOT NULL DEFAULT 0,
    DefaultDescription TEXT NULL,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    INDEX IX_Characters_Project (ProjectID, CharacterName),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (AgeReferenceSceneID) REFERENCES Scenes (SceneID)
) ENGINE = InnoDB;

ALTER TABLE Scenes ADD FOREIGN KEY IF NOT EXISTS FK_Scenes_POVCharacter (POVCharacterID) REFERENCES Characters (CharacterID);

CREATE TABLE IF NOT EXISTS SceneCharacters (
    SceneCharacterID INT AUTO_INCREMENT PRIMARY KEY,
    SceneID INT NOT NULL,
    CharacterID INT NOT NULL,
    RoleInSceneTypeID INT NULL,
    PresenceTypeID INT NULL,
    LocationID INT NULL,
    EntryLocationID INT NULL,
    ExitLocationID INT NULL,
    AppearanceNotes TEXT NULL,
    OutfitDescription TEXT NULL,
    PhysicalCondition TEXT NULL,
    EmotionalState TEXT NULL,
    KnowledgeNotes TEXT NULL,
    UNIQUE (SceneID, CharacterID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (CharacterID) REFERENCES Characters (CharacterID),
    FOREIGN KEY (RoleInSceneTypeID) REFERENCES CharacterRoleInSceneTypes (CharacterRoleInSceneTypeID),
    FOREIGN KEY (PresenceTypeID) REFERENCES PresenceTypes (PresenceTypeID),
    FOREIGN KEY (LocationID) REFERENCES Locations (LocationID),
    FOREIGN KEY (EntryLocationID) REFERENCES Locations (LocationID),
    FOREIGN KEY (ExitLocationID) REFERENCES Locations (LocationID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS CharacterRelationships (
    CharacterRelationshipID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    CharacterAID INT NOT NULL,
    CharacterBID INT NOT NULL,
    RelationshipTypeID INT NOT NULL,
    IsPermanent TINYINT(1) NOT NULL DEFAULT 0,
    StartSceneID INT NULL,
    EndSceneID INT NULL,
    IsKnownToReader TINYINT(1) NOT NULL DEFAULT 1,
    Notes TEXT NULL,
    IsInitialRelationship TINYINT(1) NOT NULL DEFAULT 0,
    InitialBookID INT NULL,
    ReaderInitiallyKnows TINYINT(1) NOT NULL DEFAULT 1,
    InitialRelationshipStateID INT NULL,
    InitialIntensity TINYINT NULL,
    IsReciprocal TINYINT(1) NOT NULL DEFAULT 1,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    CHECK (CharacterAID <> CharacterBID),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (CharacterAID) REFERENCES Characters (CharacterID),
    FOREIGN KEY (CharacterBID) REFERENCES Characters (CharacterID),
    FOREIGN KEY (RelationshipTypeID) REFERENCES RelationshipTypes (RelationshipTypeID),
    FOREIGN KEY (StartSceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (EndSceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (InitialBookID) REFERENCES Books (BookID),
    FOREIGN KEY (InitialRelationshipStateID) REFERENCES RelationshipStates (RelationshipStateID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS RelationshipEvents (
    RelationshipEventID INT AUTO_INCREMENT PRIMARY KEY,
    CharacterRelationshipID INT NOT NULL,
    SceneID INT NOT NULL,
    RelationshipStateID INT NOT NULL,
    Intensity TINYINT NULL,
    IsKnownToOtherCharacter TINYINT(1) NOT NULL DEFAULT 1,
    Description TEXT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (CharacterRelationshipID) REFERENCES CharacterRelationships (CharacterRelationshipID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (RelationshipStateID) REFERENCES RelationshipStates (RelationshipStateID)
) ENGINE = InnoDB;

-- ---------------------------------------------------------------------------------------------
-- Plot lines, plot threads and thread events
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS PlotLines (
    PlotLineID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    BookID INT NULL,
    ParentPlotLineID INT NULL,
    PlotLineName VARCHAR(200) NOT NULL,
    PlotLineTypeID INT NOT NULL,
    Description TEXT NULL,
    SortOrder INT NOT NULL DEFAULT 0,
    Colour VARCHAR(20) NOT NULL DEFAULT '#2f6f63',
    IsMainPlot TINYINT(1) NOT NULL DEFAULT 0,
    IsVisibleOnTimeline TINYINT(1) NOT NULL DEFAULT 1,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    INDEX IX_PlotLines_Project (ProjectID, SortOrder),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (BookID) REFERENCES Books (BookID),
    FOREIGN KEY (ParentPlotLineID) REFERENCES PlotLines (PlotLineID),
    FOREIGN KEY (PlotLineTypeID) REFERENCES PlotLineTypes (PlotLineTypeID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS PlotThreads (
    PlotThreadID INT AUTO_INCREMENT PRIMARY KEY,
    PlotLineID INT NOT NULL,
    ThreadTitle VARCHAR(200) NOT NULL,
    ThreadTypeID INT NOT NULL,
    ThreadStatusID INT NOT NULL,
    Importance TINYINT NOT NULL DEFAULT 5,
    Summary TEXT NULL,
    IntroducedSceneID INT NULL,
    PlannedResolutionSceneID INT NULL,
    ActualResolutionSceneID INT NULL,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    FOREIGN KEY (PlotLineID) REFERENCES PlotLines (PlotLineID),
    FOREIGN KEY (ThreadTypeID) REFERENCES ThreadTypes (ThreadTypeID),
    FOREIGN KEY (ThreadStatusID) REFERENCES ThreadStatuses (ThreadStatusID),
    FOREIGN KEY (IntroducedSceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (PlannedResolutionSceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (ActualResolutionSceneID) REFERENCES Scenes (SceneID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ThreadEvents (
    ThreadEventID INT AUTO_INCREMENT PRIMARY KEY,
    PlotThreadID INT NOT NULL,
    SceneID INT NOT NULL,
    ThreadEventTypeID INT NOT NULL,
    EventTitle VARCHAR(200) NOT NULL,
    EventDescription TEXT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (PlotThreadID) REFERENCES PlotThreads (PlotThreadID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (ThreadEventTypeID) REFERENCES ThreadEventTypes (ThreadEventTypeID)
) ENGINE = InnoDB;

-- ---------------------------------------------------------------------------------------------
-- Character attribute changes and what characters know
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS CharacterAttributeEvents (
    CharacterAttributeEventID INT AUTO_INCREMENT PRIMARY KEY,
    CharacterID INT NOT NULL,
    CharacterAttributeTypeID INT NOT NULL,
    SceneID INT NULL,
    AttributeValue VARCHAR(500) NOT NULL,
    Description TEXT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (CharacterID) REFERENCES Characters (CharacterID),
    FOREIGN KEY (CharacterAttributeTypeID) REFERENCES CharacterAttributeTypes (CharacterAttributeTypeID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID)
) ENGINE = InnoDB;

-- Knowledge is about a story asset, a plot thread, both or neither (then the description says
-- what). StoryAssetID names a StoryAssets row; SourceEventID is kept as given.
CREATE TABLE IF NOT EXISTS CharacterKnowledge (
    CharacterKnowledgeID INT AUTO_INCREMENT PRIMARY KEY,
    CharacterID INT NOT NULL,
    StoryAssetID INT NULL,
    PlotThreadID INT NULL,
    SceneID INT NOT NULL,
    KnowledgeStateID INT NOT NULL,
    SourceEventID INT NULL,
    Description TEXT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (CharacterID) REFERENCES Characters (CharacterID),
    FOREIGN KEY (PlotThreadID) REFERENCES PlotThreads (PlotThreadID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (KnowledgeStateID) REFERENCES KnowledgeStates (KnowledgeStateID)
) ENGINE = InnoDB;

-- ---------------------------------------------------------------------------------------------
-- Seed rows (names the code matches are kept exactly)
-- ---------------------------------------------------------------------------------------------

INSERT IGNORE INTO RevisionStatuses (StatusName, SortOrder) VALUES
    ('Planned', 1), ('Outlined', 2), ('Drafted', 3), ('Revised', 4), ('Polished', 5), ('Final', 6);

INSERT IGNORE INTO TimeModes (TimeModeName, SortOrder) VALUES
    ('Exact', 1), ('Relative', 2), ('Unknown', 3);

INSERT IGNORE INTO DurationUnits (UnitName, SortOrder) VALUES
    ('Minutes', 1), ('Hours', 2), ('Days', 3), ('Weeks', 4), ('Months', 5), ('Years', 6);

INSERT IGNORE INTO TimeConfidences (TimeConfidenceName, SortOrder) VALUES
    ('Exact', 1), ('Approximate', 2), ('Unknown', 3);

INSERT IGNORE INTO ScenePurposeTypes (PurposeName, SortOrder) VALUES
    ('Advance Plot', 1), ('Introduce Character', 2), ('Develop Relationship', 3), ('Reveal Information', 4),
    ('Build Tension', 5), ('Worldbuilding', 6), ('Setup', 7), ('Payoff', 8), ('Resolution', 9);

INSERT IGNORE INTO LocationTypes (TypeName, SortOrder) VALUES
    ('Region', 1), ('City', 2), ('Building', 3), ('Room', 4), ('Landmark', 5), ('Outdoor Area', 6), ('Other', 7);

INSERT IGNORE INTO CharacterRoleInSceneTypes (TypeName, SortOrder) VALUES
    ('POV Character', 1), ('Main Participant', 2), ('Supporting Participant', 3), ('Antagonist', 4),
    ('Background', 5), ('Mentioned Only', 6);

INSERT IGNORE INTO PresenceTypes (TypeName, SortOrder) VALUES
    ('Present', 1), ('Arrives', 2), ('Leaves', 3), ('Remote', 4), ('Mentioned Only', 5);

INSERT IGNORE INTO RelationshipCategories (CategoryName, SortOrder) VALUES
    ('Family', 1), ('Friendship', 2), ('Romantic / Sexual', 3), ('Hostile / Conflict', 4), ('Professional / Social', 5);

INSERT IGNORE INTO RelationshipTypes (TypeName, RelationshipCategoryID, SortOrder)
SELECT t.TypeName, c.RelationshipCategoryID, t.SortOrder
FROM (
    SELECT 'Parent' AS TypeName, 'Family' AS CategoryName, 1 AS SortOrder
    UNION ALL SELECT 'Sibling', 'Family', 2
    UNION ALL SELECT 'Friend', 'Friendship', 3
    UNION ALL SELECT 'Lover', 'Romantic / Sexual', 4
    UNION ALL SELECT 'Spouse', 'Romantic / Sexual', 5
    UNION ALL SELECT 'Enemy', 'Hostile / Conflict', 6
    UNION ALL SELECT 'Rival', 'Hostile / Conflict', 7
    UNION ALL SELECT 'Colleague', 'Professional / Social', 8
    UNION ALL SELECT 'Mentor', 'Professional / Social', 9
) t
JOIN RelationshipCategories c ON c.CategoryName = t.CategoryName;

INSERT IGNORE INTO RelationshipStates (StateName, SortOrder) VALUES
    ('Strangers', 1), ('Acquainted', 2), ('Close', 3), ('Strained', 4), ('Broken', 5), ('Reconciled', 6);

INSERT IGNORE INTO CharacterAttributeTypes (TypeName, SortOrder) VALUES
    ('Appearance', 1), ('Injury', 2), ('Health', 3), ('Occupation', 4), ('Allegiance', 5), ('Status', 6), ('Other', 7);

INSERT IGNORE INTO KnowledgeStates (StateName, SortOrder) VALUES
    ('Suspects', 1), ('Knows', 2), ('Misinformed', 3);

INSERT IGNORE INTO PlotLineTypes (TypeName, SortOrder) VALUES
    ('Main Plot', 1), ('Side Plot', 2), ('Mystery', 3), ('Romance', 4), ('Character Arc', 5), ('Threat', 6);

INSERT IGNORE INTO ThreadTypes (TypeName, SortOrder) VALUES
    ('Question', 1), ('Clue', 2), ('Suspicion', 3), ('Payoff Setup', 4), ('Promise', 5), ('Threat', 6);

INSERT IGNORE INTO ThreadStatuses (StatusName, SortOrder) VALUES
    ('Planned', 1), ('Introduced', 2), ('Developing', 3), ('Resolved', 4), ('Abandoned', 5);

INSERT IGNORE INTO ThreadEventTypes (TypeName, SortOrder) VALUES
    ('Mentioned', 1), ('Introduced', 2), ('Developed', 3), ('Clue Planted', 4), ('Question Raised', 5),
    ('Question Answered', 6), ('False Lead', 7), ('Payoff', 8), ('Promise Made', 9), ('Threat Introduced', 10),
    ('Resolved', 11);

INSERT IGNORE INTO GenreMetricPresets (PresetKey, PresetName, SortOrder) VALUES
    ('Custom', 'Custom (core metrics only)', 1), ('Thriller', 'Thriller', 2), ('Mystery', 'Mystery', 3),
    ('Romance', 'Romance', 4), ('Fantasy', 'Fantasy', 5);

INSERT IGNORE INTO GenreMetricPresetMetrics (PresetKey, MetricName, Description, SortOrder)
SELECT p.PresetKey, m.MetricName, m.Description, m.SortOrder
FROM GenreMetricPresets p
CROSS JOIN (
    SELECT 'Overall Intensity' AS MetricName, 'How intense the scene feels overall.' AS Description, 1 AS SortOrder
    UNION ALL SELECT 'Tension', 'Suspense and unresolved pressure.', 2
    UNION ALL SELECT 'Emotional Weight', 'How much the scene matters emotionally.', 3
    UNION ALL SELECT 'Action', 'Physical activity and pace.', 4
) m;

INSERT IGNORE INTO GenreMetricPresetMetrics (PresetKey, MetricName, Description, SortOrder) VALUES
    ('Thriller', 'Danger', 'Threat to the characters.', 5),
    ('Thriller', 'Pace', 'How fast events move.', 6),
    ('Mystery', 'Clue Density', 'How many clues the reader is given.', 5),
    ('Mystery', 'Suspicion', 'How strongly suspicion points somewhere.', 6),
    ('Romance', 'Romantic Tension', 'Pull between the leads.', 5),
    ('Romance', 'Intimacy', 'Closeness between the leads.', 6),
    ('Fantasy', 'Wonder', 'Sense of the marvellous.', 5),
    ('Fantasy', 'Magic Use', 'How much magic is at work.', 6);

-- ---------------------------------------------------------------------------------------------
-- Procedures. A parameter hides a column of the same name, so every column is qualified.
-- ---------------------------------------------------------------------------------------------

DELIMITER //

CREATE OR REPLACE PROCEDURE Lookup_All()
BEGIN
    SELECT r.RevisionStatusID, r.StatusName, r.SortOrder FROM RevisionStatuses r WHERE r.IsActive = 1 ORDER BY r.SortOrder;
    SELECT t.TimeModeID, t.TimeModeName, t.SortOrder FROM TimeModes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT d.DurationUnitID, d.UnitName, d.SortOrder FROM DurationUnits d WHERE d.IsActive = 1 ORDER BY d.SortOrder;
    SELECT c.TimeConfidenceID, c.TimeConfidenceName, c.SortOrder FROM TimeConfidences c WHERE c.IsActive = 1 ORDER BY c.SortOrder;
    SELECT s.ScenePurposeTypeID, s.PurposeName, s.SortOrder FROM ScenePurposeTypes s WHERE s.IsActive = 1 ORDER BY s.SortOrder;
END //

CREATE OR REPLACE PROCEDURE Project_List()
BEGIN
    SELECT p.ProjectID, p.ProjectName, p.Description, p.IsArchived
    FROM Projects p
    WHERE p.IsArchived = 0
    ORDER BY p.ProjectName, p.ProjectID;
END //

CREATE OR REPLACE PROCEDURE Project_Get(IN ProjectID INT)
BEGIN
    SELECT p.ProjectID, p.ProjectName, p.Description, p.IsArchived
    FROM Projects p
    WHERE p.ProjectID = ProjectID AND p.IsArchived = 0;
END //

CREATE OR REPLACE PROCEDURE GenreMetricPreset_List()
BEGIN
    SELECT g.PresetKey, g.PresetName
    FROM GenreMetricPresets g
    WHERE g.IsActive = 1
    ORDER BY g.SortOrder, g.PresetName;
END //

-- A new project gets the scene metric types of its genre preset; an update leaves them alone.
CREATE OR REPLACE PROCEDURE Project_Save(
    IN ProjectID INT,
    IN ProjectName VARCHAR(200),
    IN Description TEXT,
    IN GenreMetricPresetKey VARCHAR(50))
BEGIN
    DECLARE v_ProjectID INT DEFAULT ProjectID;

    IF v_ProjectID = 0 THEN
        INSERT INTO Projects (ProjectName, Description, GenreMetricPresetKey)
        VALUES (ProjectName, Description, GenreMetricPresetKey);
        SET v_ProjectID = LAST_INSERT_ID();

        INSERT INTO SceneMetricTypes (ProjectID, MetricName, Description, MinValue, `MaxValue`, DefaultValue, SortOrder)
        SELECT v_ProjectID, m.MetricName, m.Description, m.MinValue, m.`MaxValue`, m.DefaultValue, m.SortOrder
        FROM GenreMetricPresetMetrics m
        WHERE m.PresetKey = GenreMetricPresetKey;
    ELSE
        UPDATE Projects p
        SET p.ProjectName = ProjectName, p.Description = Description
        WHERE p.ProjectID = v_ProjectID;
    END IF;

    SELECT v_ProjectID;
END //

CREATE OR REPLACE PROCEDURE Project_Archive(IN ProjectID INT)
BEGIN
    UPDATE Projects p SET p.IsArchived = 1 WHERE p.ProjectID = ProjectID;
END //

CREATE OR REPLACE PROCEDURE Book_ListByProject(IN ProjectID INT)
BEGIN
    SELECT b.BookID, b.ProjectID, b.BookTitle, b.BookNumber, b.Description, b.SortOrder
    FROM Books b
    WHERE b.ProjectID = ProjectID AND b.IsArchived = 0
    ORDER BY b.SortOrder, b.BookNumber, b.BookID;
END //

CREATE OR REPLACE PROCEDURE Book_Get(IN BookID INT)
BEGIN
    SELECT b.BookID, b.ProjectID, b.BookTitle, b.BookNumber, b.Description, b.SortOrder
    FROM Books b
    WHERE b.BookID = BookID AND b.IsArchived = 0;
END //

-- Books keep their series order in SortOrder, which follows the book number.
CREATE OR REPLACE PROCEDURE Book_Save(
    IN BookID INT,
    IN ProjectID INT,
    IN BookTitle VARCHAR(200),
    IN BookNumber INT,
    IN Description TEXT)
BEGIN
    DECLARE v_BookID INT DEFAULT BookID;

    IF v_BookID = 0 THEN
        INSERT INTO Books (ProjectID, BookTitle, BookNumber, SortOrder, Description)
        VALUES (ProjectID, BookTitle, BookNumber, BookNumber, Description);
        SET v_BookID = LAST_INSERT_ID();
    ELSE
        UPDATE Books b
        SET b.BookTitle = BookTitle, b.BookNumber = BookNumber, b.SortOrder = BookNumber, b.Description = Description
        WHERE b.BookID = v_BookID;
    END IF;

    SELECT v_BookID;
END //

CREATE OR REPLACE PROCEDURE Book_Archive(IN BookID INT)
BEGIN
    UPDATE Books b SET b.IsArchived = 1 WHERE b.BookID = BookID;
END //

CREATE OR REPLACE PROCEDURE Chapter_ListByBook(IN BookID INT)
BEGIN
    SELECT c.ChapterID, c.BookID, c.ChapterNumber, c.ChapterTitle, c.Summary, c.RevisionStatusID, c.SortOrder
    FROM Chapters c
    WHERE c.BookID = BookID AND c.IsArchived = 0
    ORDER BY c.SortOrder, c.ChapterNumber, c.ChapterID;
END //

CREATE OR REPLACE PROCEDURE Chapter_Get(IN ChapterID INT)
BEGIN
    SELECT c.ChapterID, c.BookID, c.ChapterNumber, c.ChapterTitle, c.Summary, c.RevisionStatusID, c.SortOrder
    FROM Chapters c
    WHERE c.ChapterID = ChapterID AND c.IsArchived = 0;
END //

-- A new chapter goes after the book's last chapter.
CREATE OR REPLACE PROCEDURE Chapter_Save(
    IN ChapterID INT,
    IN BookID INT,
    IN ChapterNumber DECIMAL(9,2),
    IN ChapterTitle VARCHAR(200),
    IN Summary TEXT,
    IN RevisionStatusID INT)
BEGIN
    DECLARE v_ChapterID INT DEFAULT ChapterID;

    IF v_ChapterID = 0 THEN
        INSERT INTO Chapters (BookID, ChapterNumber, ChapterTitle, Summary, RevisionStatusID, SortOrder)
        SELECT BookID, ChapterNumber, ChapterTitle, Summary, RevisionStatusID, COALESCE(MAX(c.SortOrder), 0) + 1
        FROM Chapters c
        WHERE c.BookID = BookID;
        SET v_ChapterID = LAST_INSERT_ID();
    ELSE
        UPDATE Chapters c
        SET c.ChapterNumber = ChapterNumber, c.ChapterTitle = ChapterTitle, c.Summary = Summary,
            c.RevisionStatusID = RevisionStatusID
        WHERE c.ChapterID = v_ChapterID;
    END IF;

    SELECT v_ChapterID;
END //

CREATE OR REPLACE PROCEDURE Chapter_Archive(IN ChapterID INT)
BEGIN
    UPDATE Chapters c SET c.IsArchived = 1 WHERE c.ChapterID = ChapterID;
END //

CREATE OR REPLACE PROCEDURE Scene_ListByChapter(IN ChapterID INT)
BEGIN
    SELECT s.SceneID, s.ChapterID, s.SceneNumber, s.SceneTitle, s.Summary, s.TimeModeID, s.StartDateTime,
           s.EndDateTime, s.DurationAmount, s.DurationUnitID, s.RelativeTimeText, s.TimeConfidenceID,
           s.ScenePurposeNotes, s.SceneOutcomeNotes, s.RevisionStatusID, s.PrimaryLocationID, s.SortOrder
    FROM Scenes s
    WHERE s.ChapterID = ChapterID AND s.IsArchived = 0
    ORDER BY s.SortOrder, s.SceneNumber, s.SceneID;
END //

-- Locations as a tree: each root, then its children depth first, ordered by name at each level.
CREATE OR REPLACE PROCEDURE Location_ListByProject(IN ProjectID INT)
BEGIN
    WITH RECURSIVE tree AS (
        SELECT l.LocationID, 0 AS Depth, CAST(CONCAT(RPAD(l.LocationName, 200, ' '), LPAD(l.LocationID, 10, '0')) AS CHAR(10000)) AS SortPath
        FROM Locations l
        WHERE l.ProjectID = ProjectID AND l.IsArchived = 0 AND l.ParentLocationID IS NULL
        UNION ALL
        SELECT c.LocationID, t.Depth + 1, CONCAT(t.SortPath, '/', RPAD(c.LocationName, 200, ' '), LPAD(c.LocationID, 10, '0'))
        FROM Locations c
        JOIN tree t ON c.ParentLocationID = t.LocationID
        WHERE c.IsArchived = 0
    )
    SELECT l.LocationID, l.ProjectID, l.ParentLocationID, l.LocationName, l.LocationTypeID, l.Description,
           l.ShowInQuickAddBar, t.Depth
    FROM tree t
    JOIN Locations l ON l.LocationID = t.LocationID
    ORDER BY t.SortPath;
END //

-- ---------------------------------------------------------------------------------------------
-- Plot lines and plot threads
-- ---------------------------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE PlotLookup_All()
BEGIN
    SELECT t.PlotLineTypeID, t.TypeName FROM PlotLineTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT t.ThreadTypeID, t.TypeName FROM ThreadTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT s.ThreadStatusID, s.StatusName FROM ThreadStatuses s WHERE s.IsActive = 1 ORDER BY s.SortOrder;
    SELECT e.ThreadEventTypeID, e.TypeName FROM ThreadEventTypes e WHERE e.IsActive = 1 ORDER BY e.SortOrder;
END //

CREATE OR REPLACE PROCEDURE PlotLine_ListByProject(IN ProjectID INT)
BEGIN
    SELECT l.PlotLineID, l.ProjectID, l.BookID, l.PlotLineName, l.PlotLineTypeID, t.TypeName AS PlotLineTypeName,
           l.Description, l.ParentPlotLineID, l.SortOrder, l.Colour, l.IsMainPlot, l.IsVisibleOnTimeline
    FROM PlotLines l
    JOIN PlotLineTypes t ON t.PlotLineTypeID = l.PlotLineTypeID
    WHERE l.ProjectID = ProjectID AND l.IsArchived = 0
    ORDER BY l.SortOrder, l.PlotLineName, l.PlotLineID;
END //

CREATE OR REPLACE PROCEDURE PlotLine_Get(IN PlotLineID INT)
BEGIN
    SELECT l.PlotLineID, l.ProjectID, l.BookID, l.PlotLineName, l.PlotLineTypeID, l.Description,
           l.ParentPlotLineID, l.SortOrder, l.Colour, l.IsMainPlot, l.IsVisibleOnTimeline
    FROM PlotLines l
    WHERE l.PlotLineID = PlotLineID AND l.IsArchived = 0;
END //

CREATE OR REPLACE PROCEDURE PlotLine_Save(
    IN PlotLineID INT,
    IN ProjectID INT,
    IN BookID INT,
    IN PlotLineName VARCHAR(200),
    IN PlotLineTypeID INT,
    IN Description TEXT,
    IN ParentPlotLineID INT,
    IN SortOrder INT,
    IN Colour VARCHAR(20),
    IN IsMainPlot TINYINT(1),
    IN IsVisibleOnTimeline TINYINT(1))
BEGIN
    DECLARE v_PlotLineID INT DEFAULT PlotLineID;

    IF v_PlotLineID = 0 THEN
        INSERT INTO PlotLines (ProjectID, BookID, PlotLineName, PlotLineTypeID, Description, ParentPlotLineID,
                               SortOrder, Colour, IsMainPlot, IsVisibleOnTimeline)
        VALUES (ProjectID, BookID, PlotLineName, PlotLineTypeID, Description, ParentPlotLineID,
                SortOrder, Colour, IsMainPlot, IsVisibleOnTimeline);
        SET v_PlotLineID = LAST_INSERT_ID();
    ELSE
        UPDATE PlotLines l
        SET l.BookID = BookID, l.PlotLineName = PlotLineName, l.PlotLineTypeID = PlotLineTypeID,
            l.Description = Description, l.ParentPlotLineID = ParentPlotLineID, l.SortOrder = SortOrder,
            l.Colour = Colour, l.IsMainPlot = IsMainPlot, l.IsVisibleOnTimeline = IsVisibleOnTimeline
        WHERE l.PlotLineID = v_PlotLineID;
    END IF;

    SELECT v_PlotLineID;
END //

CREATE OR REPLACE PROCEDURE PlotLine_Archive(IN PlotLineID INT)
BEGIN
    UPDATE PlotLines l SET l.IsArchived = 1 WHERE l.PlotLineID = PlotLineID;
END //

-- Threads of archived plot lines are left out with their line.
CREATE OR REPLACE PROCEDURE PlotThread_ListByProject(IN ProjectID INT)
BEGIN
    SELECT pt.PlotThreadID, pt.PlotLineID, l.ProjectID, pt.ThreadTitle, pt.ThreadTypeID, pt.ThreadStatusID,
           pt.Importance, pt.Summary, pt.IntroducedSceneID, pt.PlannedResolutionSceneID, pt.ActualResolutionSceneID,
           l.PlotLineName, t.TypeName AS ThreadTypeName, s.StatusName AS ThreadStatusName,
           (SELECT COUNT(*) FROM ThreadEvents e WHERE e.PlotThreadID = pt.PlotThreadID) AS EventCount
    FROM PlotThreads pt
    JOIN PlotLines l ON l.PlotLineID = pt.PlotLineID
    JOIN ThreadTypes t ON t.ThreadTypeID = pt.ThreadTypeID
    JOIN ThreadStatuses s ON s.ThreadStatusID = pt.ThreadStatusID
    WHERE l.ProjectID = ProjectID AND l.IsArchived = 0 AND pt.IsArchived = 0
    ORDER BY l.SortOrder, l.PlotLineName, pt.ThreadTitle, pt.PlotThreadID;
END //

CREATE OR REPLACE PROCEDURE PlotThread_Get(IN PlotThreadID INT)
BEGIN
    SELECT pt.PlotThreadID, pt.PlotLineID, l.ProjectID, pt.ThreadTitle, pt.ThreadTypeID, pt.ThreadStatusID,
           pt.Importance, pt.Summary, pt.IntroducedSceneID, pt.PlannedResolutionSceneID, pt.ActualResolutionSceneID
    FROM PlotThreads pt
    JOIN PlotLines l ON l.PlotLineID = pt.PlotLineID
    WHERE pt.PlotThreadID = PlotThreadID AND pt.IsArchived = 0;
END //

CREATE OR REPLACE PROCEDURE PlotThread_Save(
    IN PlotThreadID INT,
    IN PlotLineID INT,
    IN ThreadTitle VARCHAR(200),
    IN ThreadTypeID INT,
    IN ThreadStatusID INT,
    IN Importance INT,
    IN Summary TEXT,
    IN IntroducedSceneID INT,
    IN PlannedResolutionSceneID INT,
    IN ActualResolutionSceneID INT)
BEGIN
    DECLARE v_PlotThreadID INT DEFAULT PlotThreadID;

    IF v_PlotThreadID = 0 THEN
        INSERT INTO PlotThreads (PlotLineID, ThreadTitle, ThreadTypeID, ThreadStatusID, Importance, Summary,
                                 IntroducedSceneID, PlannedResolutionSceneID, ActualResolutionSceneID)
        VALUES (PlotLineID, ThreadTitle, ThreadTypeID, ThreadStatusID, Importance, Summary,
                IntroducedSceneID, PlannedResolutionSceneID, ActualResolutionSceneID);
        SET v_PlotThreadID = LAST_INSERT_ID();
    ELSE
        UPDATE PlotThreads pt
        SET pt.PlotLineID = PlotLineID, pt.ThreadTitle = ThreadTitle, pt.ThreadTypeID = ThreadTypeID,
            pt.ThreadStatusID = ThreadStatusID, pt.Importance = Importance, pt.Summary = Summary,
            pt.IntroducedSceneID = IntroducedSceneID, pt.PlannedResolutionSceneID = PlannedResolutionSceneID,
            pt.ActualResolutionSceneID = ActualResolutionSceneID
        WHERE pt.PlotThreadID = v_PlotThreadID;
    END IF;

    SELECT v_PlotThreadID;
END //

CREATE OR REPLACE PROCEDURE PlotThread_Archive(IN PlotThreadID INT)
BEGIN
    UPDATE PlotThreads pt SET pt.IsArchived = 1 WHERE pt.PlotThreadID = PlotThreadID;
END //

-- The project's scenes in story order. The numbers come back as DOUBLE so that a label shows 3, not 3.00.
CREATE OR REPLACE PROCEDURE SceneOption_ListByProject(IN ProjectID INT)
BEGIN
    SELECT s.SceneID, b.BookTitle, CAST(c.ChapterNumber AS DOUBLE) AS ChapterNumber,
           CAST(s.SceneNumber AS DOUBLE) AS SceneNumber, s.SceneTitle
    FROM Scenes s
    JOIN Chapters c ON c.ChapterID = s.ChapterID
    JOIN Books b ON b.BookID = c.BookID
    WHERE b.ProjectID = ProjectID AND b.IsArchived = 0 AND c.IsArchived = 0 AND s.IsArchived = 0
    ORDER BY b.SortOrder, b.BookNumber, c.SortOrder, c.ChapterNumber, s.SortOrder, s.SceneNumber, s.SceneID;
END //

-- ---------------------------------------------------------------------------------------------
-- Scene metric types of a project. Active and inactive metrics are two groups, each in SortOrder.
-- ---------------------------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE SceneMetricType_ListForProjectManagement(IN ProjectID INT)
BEGIN
    SELECT m.MetricTypeID, m.ProjectID, m.MetricName, m.Description, m.MinValue, m.`MaxValue`, m.DefaultValue,
           m.SortOrder, m.IsActive
    FROM SceneMetricTypes m
    WHERE m.ProjectID = ProjectID
    ORDER BY m.IsActive DESC, m.SortOrder, m.MetricTypeID;
END //

CREATE OR REPLACE PROCEDURE SceneMetricType_GetForProject(IN MetricTypeID INT, IN ProjectID INT)
BEGIN
    SELECT m.MetricTypeID, m.ProjectID, m.MetricName, m.Description, m.MinValue, m.`MaxValue`, m.DefaultValue,
           m.SortOrder, m.IsActive
    FROM SceneMetricTypes m
    WHERE m.MetricTypeID = MetricTypeID AND m.ProjectID = ProjectID;
END //

CREATE OR REPLACE PROCEDURE SceneMetricType_SaveForProject(
    IN MetricTypeID INT,
    IN ProjectID INT,
    IN MetricName VARCHAR(100),
    IN Description VARCHAR(500),
    IN MinValue INT,
    IN `MaxValue` INT,
    IN DefaultValue INT,
    IN SortOrder INT,
    IN IsActive TINYINT(1))
BEGIN
    DECLARE v_MetricTypeID INT DEFAULT MetricTypeID;

    IF v_MetricTypeID = 0 THEN
        INSERT INTO SceneMetricTypes (ProjectID, MetricName, Description, MinValue, `MaxValue`, DefaultValue, SortOrder, IsActive)
        VALUES (ProjectID, MetricName, Description, MinValue, `MaxValue`, DefaultValue, SortOrder, IsActive);
        SET v_MetricTypeID = LAST_INSERT_ID();
    ELSE
        UPDATE SceneMetricTypes m
        SET m.MetricName = MetricName, m.Description = Description, m.MinValue = MinValue, m.`MaxValue` = `MaxValue`,
            m.DefaultValue = DefaultValue, m.SortOrder = SortOrder, m.IsActive = IsActive
        WHERE m.MetricTypeID = v_MetricTypeID AND m.ProjectID = ProjectID;
    END IF;

    SELECT v_MetricTypeID;
END //

CREATE OR REPLACE PROCEDURE SceneMetricType_SetActiveForProject(IN MetricTypeID INT, IN ProjectID INT, IN IsActive TINYINT(1))
BEGIN
    UPDATE SceneMetricTypes m SET m.IsActive = IsActive
    WHERE m.MetricTypeID = MetricTypeID AND m.ProjectID = ProjectID;

    SELECT EXISTS (SELECT 1 FROM SceneMetricTypes m WHERE m.MetricTypeID = MetricTypeID AND m.ProjectID = ProjectID);
END //

-- The group is first numbered 10, 20, 30... in its present order, so that equal sort orders still
-- move; then the metric swaps SortOrder with its neighbour. False at the edge of the group.
CREATE OR REPLACE PROCEDURE SceneMetricType_MoveForProject(IN MetricTypeID INT, IN ProjectID INT, IN Direction VARCHAR(10))
BEGIN
    DECLARE v_IsActive TINYINT(1);
    DECLARE v_SortOrder INT;
    DECLARE v_NeighbourID INT;
    DECLARE v_NeighbourSortOrder INT;

    SELECT m.IsActive INTO v_IsActive
    FROM SceneMetricTypes m
    WHERE m.MetricTypeID = MetricTypeID AND m.ProjectID = ProjectID;

    UPDATE SceneMetricTypes m
    JOIN (
        SELECT g.MetricTypeID, ROW_NUMBER() OVER (ORDER BY g.SortOrder, g.MetricTypeID) * 10 AS NewSortOrder
        FROM SceneMetricTypes g
        WHERE g.ProjectID = ProjectID AND g.IsActive = v_IsActive
    ) n ON n.MetricTypeID = m.MetricTypeID
    SET m.SortOrder = n.NewSortOrder;

    SELECT m.SortOrder INTO v_SortOrder
    FROM SceneMetricTypes m
    WHERE m.MetricTypeID = MetricTypeID AND m.ProjectID = ProjectID;

    SELECT m.MetricTypeID, m.SortOrder INTO v_NeighbourID, v_NeighbourSortOrder
    FROM SceneMetricTypes m
    WHERE m.ProjectID = ProjectID AND m.IsActive = v_IsActive
      AND ((Direction = 'Up' AND m.SortOrder < v_SortOrder) OR (Direction = 'Down' AND m.SortOrder > v_SortOrder))
    ORDER BY CASE WHEN Direction = 'Up' THEN -m.SortOrder ELSE m.SortOrder END
    LIMIT 1;

    IF v_NeighbourID IS NOT NULL THEN
        UPDATE SceneMetricTypes m SET m.SortOrder = v_NeighbourSortOrder WHERE m.MetricTypeID = MetricTypeID;
        UPDATE SceneMetricTypes m SET m.SortOrder = v_SortOrder WHERE m.MetricTypeID = v_NeighbourID;
    END IF;

    SELECT v_NeighbourID IS NOT NULL;
END //

-- The project's genre preset (Custom when it has none) supplies the defaults.
CREATE OR REPLACE PROCEDURE SceneMetricType_AddMissingDefaultsForProject(IN ProjectID INT)
BEGIN
    INSERT INTO SceneMetricTypes (ProjectID, MetricName, Description, MinValue, `MaxValue`, DefaultValue, SortOrder)
    SELECT p.ProjectID, d.MetricName, d.Description, d.MinValue, d.`MaxValue`, d.DefaultValue, d.SortOrder
    FROM Projects p
    JOIN GenreMetricPresetMetrics d ON d.PresetKey = COALESCE(p.GenreMetricPresetKey, 'Custom')
    WHERE p.ProjectID = ProjectID
      AND NOT EXISTS (SELECT 1 FROM SceneMetricTypes m WHERE m.ProjectID = p.ProjectID AND m.MetricName = d.MetricName);
END //

-- Only an inactive metric that no scene value uses is deleted.
CREATE OR REPLACE PROCEDURE SceneMetricType_RemoveUnusedForProject(IN MetricTypeID INT, IN ProjectID INT)
BEGIN
    DELETE m FROM SceneMetricTypes m
    WHERE m.MetricTypeID = MetricTypeID AND m.ProjectID = ProjectID AND m.IsActive = 0
      AND NOT EXISTS (SELECT 1 FROM SceneMetricValues v WHERE v.MetricTypeID = m.MetricTypeID);

    SELECT ROW_COUNT() > 0;
END //

-- ---------------------------------------------------------------------------------------------
-- Characters, their scene appearances, attribute changes, knowledge and relationships
-- ---------------------------------------------------------------------------------------------

-- The same DisplayNumber and SceneStoryOrder as issue 7's on main: keep one of each at the merge.
-- A display number without trailing zeros: 2.50 reads 2.5, 3.00 reads 3.
CREATE OR REPLACE FUNCTION DisplayNumber(Number DECIMAL(9,2)) RETURNS VARCHAR(20) DETERMINISTIC
    RETURN TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM Number)) //

-- Story order of a project's active scenes: book number, chapter number, scene order.
CREATE OR REPLACE VIEW SceneStoryOrder AS
SELECT s.SceneID, s.ChapterID, c.BookID, b.ProjectID,
       ROW_NUMBER() OVER (PARTITION BY b.ProjectID
                          ORDER BY b.BookNumber, b.SortOrder, c.ChapterNumber, c.SortOrder, s.SortOrder, s.SceneID) AS StoryIndex,
       CONCAT(b.BookTitle, ' / Ch ', DisplayNumber(c.ChapterNumber), ' / Scene ', DisplayNumber(s.SceneNumber), ': ', s.SceneTitle) AS SceneLabel
FROM Scenes s
JOIN Chapters c ON c.ChapterID = s.ChapterID
JOIN Books b ON b.BookID = c.BookID
WHERE s.IsArchived = 0 AND c.IsArchived = 0 AND b.IsArchived = 0 //

-- Appearances of active characters in active scenes, with their names and places in the story.
CREATE OR REPLACE VIEW SceneCharacterRows AS
SELECT sc.SceneCharacterID, sc.SceneID, sc.CharacterID, ch.CharacterName, o.ProjectID, o.BookID,
       sc.RoleInSceneTypeID, r.TypeName AS RoleInSceneTypeName, r.SortOrder AS RoleSortOrder, sc.PresenceTypeID,
       p.TypeName AS PresenceTypeName, sc.LocationID, sc.EntryLocationID, sc.ExitLocationID, sc.AppearanceNotes,
       sc.OutfitDescription, sc.PhysicalCondition, sc.EmotionalState, sc.KnowledgeNotes,
       b.BookTitle, CAST(c.ChapterNumber AS DOUBLE) AS ChapterNumber, CAST(s.SceneNumber AS DOUBLE) AS SceneNumber,
       s.SceneTitle, o.SceneLabel, o.StoryIndex
FROM SceneCharacters sc
JOIN Characters ch ON ch.CharacterID = sc.CharacterID
JOIN SceneStoryOrder o ON o.SceneID = sc.SceneID
JOIN Scenes s ON s.SceneID = sc.SceneID
JOIN Chapters c ON c.ChapterID = s.ChapterID
JOIN Books b ON b.BookID = c.BookID
LEFT JOIN CharacterRoleInSceneTypes r ON r.CharacterRoleInSceneTypeID = sc.RoleInSceneTypeID
LEFT JOIN PresenceTypes p ON p.PresenceTypeID = sc.PresenceTypeID
WHERE ch.IsArchived = 0 //

-- Active relationships between active characters, with the names the pages show.
CREATE OR REPLACE VIEW RelationshipRows AS
SELECT r.CharacterRelationshipID, r.ProjectID, r.CharacterAID, a.CharacterName AS CharacterAName, r.CharacterBID,
       b.CharacterName AS CharacterBName, r.RelationshipTypeID, t.TypeName AS RelationshipTypeName,
       c.CategoryName AS RelationshipCategoryName, r.IsPermanent, r.StartSceneID, r.EndSceneID, r.IsKnownToReader, r.Notes,
       r.IsInitialRelationship, r.InitialBookID, r.ReaderInitiallyKnows, r.InitialRelationshipStateID,
       s.StateName AS InitialRelationshipStateName, r.InitialIntensity, r.IsReciprocal
FROM CharacterRelationships r
JOIN Characters a ON a.CharacterID = r.CharacterAID
JOIN Characters b ON b.CharacterID = r.CharacterBID
JOIN RelationshipTypes t ON t.RelationshipTypeID = r.RelationshipTypeID
JOIN RelationshipCategories c ON c.RelationshipCategoryID = t.RelationshipCategoryID
LEFT JOIN RelationshipStates s ON s.RelationshipStateID = r.InitialRelationshipStateID
WHERE r.IsArchived = 0 AND a.IsArchived = 0 AND b.IsArchived = 0 //

-- Events of active relationships in active scenes, with their places in the story.
CREATE OR REPLACE VIEW RelationshipEventRows AS
SELECT e.RelationshipEventID, e.CharacterRelationshipID, r.ProjectID, r.CharacterAID, r.CharacterAName, r.CharacterBID,
       r.CharacterBName, e.SceneID, e.RelationshipStateID, s.StateName AS RelationshipStateName, e.Intensity,
       e.IsKnownToOtherCharacter, e.Description, e.CreatedDate, b.BookTitle, CAST(c.ChapterNumber AS DOUBLE) AS ChapterNumber,
       CAST(sc.SceneNumber AS DOUBLE) AS SceneNumber, sc.SceneTitle, o.SceneLabel, o.StoryIndex
FROM RelationshipEvents e
JOIN RelationshipRows r ON r.CharacterRelationshipID = e.CharacterRelationshipID
JOIN RelationshipStates s ON s.RelationshipStateID = e.RelationshipStateID
JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
JOIN Scenes sc ON sc.SceneID = e.SceneID
JOIN Chapters c ON c.ChapterID = sc.ChapterID
JOIN Books b ON b.BookID = c.BookID //

CREATE OR REPLACE PROCEDURE CharacterLookup_All()
BEGIN
    SELECT t.CharacterRoleInSceneTypeID, t.TypeName FROM CharacterRoleInSceneTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT t.PresenceTypeID, t.TypeName FROM PresenceTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT t.CharacterAttributeTypeID, t.TypeName FROM CharacterAttributeTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT k.KnowledgeStateID, k.StateName FROM KnowledgeStates k WHERE k.IsActive = 1 ORDER BY k.SortOrder;
    SELECT t.RelationshipTypeID, t.TypeName, t.RelationshipCategoryID FROM RelationshipTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT s.RelationshipStateID, s.StateName FROM RelationshipStates s WHERE s.IsActive = 1 ORDER BY s.SortOrder;
    SELECT c.RelationshipCategoryID, c.CategoryName, c.SortOrder FROM RelationshipCategories c WHERE c.IsActive = 1 ORDER BY c.SortOrder;
END //

CREATE OR REPLACE PROCEDURE Character_ListByProject(IN ProjectID INT)
BEGIN
    SELECT ch.CharacterID, ch.ProjectID, ch.CharacterName, ch.ShortName, ch.Sex, ch.BirthDate, ch.AgeAtSeriesStart,
           ch.AgeReferenceSceneID, ch.Height, ch.EyeColour, ch.CharacterImportance, ch.ShowInQuickAddBar, ch.DefaultDescription
    FROM Characters ch
    WHERE ch.ProjectID = ProjectID AND ch.IsArchived = 0
    ORDER BY ch.CharacterName, ch.CharacterID;
END //

CREATE OR REPLACE PROCEDURE Character_Get(IN CharacterID INT)
BEGIN
    SELECT ch.CharacterID, ch.ProjectID, ch.CharacterName, ch.ShortName, ch.Sex, ch.BirthDate, ch.AgeAtSeriesStart,
           ch.AgeReferenceSceneID, ch.Height, ch.EyeColour, ch.CharacterImportance, ch.ShowInQuickAddBar, ch.DefaultDescription
    FROM Characters ch
    WHERE ch.CharacterID = CharacterID AND ch.IsArchived = 0;
END //

CREATE OR REPLACE PROCEDURE Character_Save(
    IN CharacterID INT,
    IN ProjectID INT,
    IN CharacterName VARCHAR(200),
    IN ShortName VARCHAR(100),
    IN Sex VARCHAR(50),
    IN BirthDate DATE,
    IN AgeAtSeriesStart INT,
    IN AgeReferenceSceneID INT,
    IN Height VARCHAR(50),
    IN EyeColour VARCHAR(50),
    IN CharacterImportance INT,
    IN ShowInQuickAddBar TINYINT(1),
    IN DefaultDescription TEXT)
BEGIN
    DECLARE v_CharacterID INT DEFAULT CharacterID;

    IF v_CharacterID = 0 THEN
        INSERT INTO Characters (ProjectID, CharacterName, ShortName, Sex, BirthDate, AgeAtSeriesStart, AgeReferenceSceneID,
                                Height, EyeColour, CharacterImportance, ShowInQuickAddBar, DefaultDescription)
        VALUES (ProjectID, CharacterName, ShortName, Sex, BirthDate, AgeAtSeriesStart, AgeReferenceSceneID,
                Height, EyeColour, CharacterImportance, ShowInQuickAddBar, DefaultDescription);
        SET v_CharacterID = LAST_INSERT_ID();
    ELSE
        UPDATE Characters ch
        SET ch.CharacterName = CharacterName, ch.ShortName = ShortName, ch.Sex = Sex, ch.BirthDate = BirthDate,
            ch.AgeAtSeriesStart = AgeAtSeriesStart, ch.AgeReferenceSceneID = AgeReferenceSceneID, ch.Height = Height,
            ch.EyeColour = EyeColour, ch.CharacterImportance = CharacterImportance,
            ch.ShowInQuickAddBar = ShowInQuickAddBar, ch.DefaultDescription = DefaultDescription
        WHERE ch.CharacterID = v_CharacterID;
    END IF;

    SELECT v_CharacterID;
END //

CREATE OR REPLACE PROCEDURE Character_Archive(IN CharacterID INT)
BEGIN
    UPDATE Characters ch SET ch.IsArchived = 1 WHERE ch.CharacterID = CharacterID;
END //

CREATE OR REPLACE PROCEDURE SceneCharacter_ListByScene(IN SceneID INT)
BEGIN
    SELECT a.*
    FROM SceneCharacterRows a
    WHERE a.SceneID = SceneID
    ORDER BY COALESCE(a.RoleSortOrder, 999), a.CharacterName, a.SceneCharacterID;
END //

-- An update keeps the appearance's scene and character. The scene's POV character follows the
-- appearance whose role is 'POV Character'.
CREATE OR REPLACE PROCEDURE SceneCharacter_Save(
    IN SceneCharacterID INT,
    IN SceneID INT,
    IN CharacterID INT,
    IN RoleInSceneTypeID INT,
    IN PresenceTypeID INT,
    IN LocationID INT,
    IN EntryLocationID INT,
    IN ExitLocationID INT,
    IN AppearanceNotes TEXT,
    IN OutfitDescription TEXT,
    IN PhysicalCondition TEXT,
    IN EmotionalState TEXT,
    IN KnowledgeNotes TEXT)
BEGIN
    DECLARE v_SceneCharacterID INT DEFAULT SceneCharacterID;

    IF v_SceneCharacterID = 0 THEN
        INSERT INTO SceneCharacters (SceneID, CharacterID, RoleInSceneTypeID, PresenceTypeID, LocationID, EntryLocationID,
                                     ExitLocationID, AppearanceNotes, OutfitDescription, PhysicalCondition, EmotionalState, KnowledgeNotes)
        VALUES (SceneID, CharacterID, RoleInSceneTypeID, PresenceTypeID, LocationID, EntryLocationID,
                ExitLocationID, AppearanceNotes, OutfitDescription, PhysicalCondition, EmotionalState, KnowledgeNotes);
        SET v_SceneCharacterID = LAST_INSERT_ID();
    ELSE
        UPDATE SceneCharacters sc
        SET sc.RoleInSceneTypeID = RoleInSceneTypeID, sc.PresenceTypeID = PresenceTypeID, sc.LocationID = LocationID,
            sc.EntryLocationID = EntryLocationID, sc.ExitLocationID = ExitLocationID, sc.AppearanceNotes = AppearanceNotes,
            sc.OutfitDescription = OutfitDescription, sc.PhysicalCondition = PhysicalCondition,
            sc.EmotionalState = EmotionalState, sc.KnowledgeNotes = KnowledgeNotes
        WHERE sc.SceneCharacterID = v_SceneCharacterID;
    END IF;

    UPDATE Scenes s
    JOIN SceneCharacters sc ON sc.SceneID = s.SceneID
    LEFT JOIN CharacterRoleInSceneTypes r ON r.CharacterRoleInSceneTypeID = sc.RoleInSceneTypeID
    SET s.POVCharacterID = CASE WHEN r.TypeName = 'POV Character' THEN sc.CharacterID
                                WHEN s.POVCharacterID = sc.CharacterID THEN NULL
                                ELSE s.POVCharacterID END
    WHERE sc.SceneCharacterID = v_SceneCharacterID;

    SELECT v_SceneCharacterID;
END //

CREATE OR REPLACE PROCEDURE SceneCharacter_Delete(IN SceneCharacterID INT)
BEGIN
    UPDATE Scenes s
    JOIN SceneCharacters sc ON sc.SceneID = s.SceneID AND sc.CharacterID = s.POVCharacterID
    SET s.POVCharacterID = NULL
    WHERE sc.SceneCharacterID = SceneCharacterID;

    DELETE sc FROM SceneCharacters sc WHERE sc.SceneCharacterID = SceneCharacterID;
END //

-- The project's characters and their appearances in story order, in one book or in all of them.
CREATE OR REPLACE PROCEDURE CharacterTimeline_GetByProject(IN ProjectID INT, IN BookID INT)
BEGIN
    CALL Character_ListByProject(ProjectID);

    SELECT a.*
    FROM SceneCharacterRows a
    WHERE a.ProjectID = ProjectID AND (BookID IS NULL OR a.BookID = BookID)
    ORDER BY a.StoryIndex, COALESCE(a.RoleSortOrder, 999), a.CharacterName;
END //

-- Changes recorded outside any scene come first, then the rest in story order. Changes in archived
-- scenes are left out.
CREATE OR REPLACE PROCEDURE CharacterAttributeEvent_ListByCharacter(IN CharacterID INT)
BEGIN
    SELECT e.CharacterAttributeEventID, e.CharacterID, e.CharacterAttributeTypeID, t.TypeName AS AttributeTypeName,
           e.SceneID, o.SceneLabel, e.AttributeValue, e.Description
    FROM CharacterAttributeEvents e
    JOIN CharacterAttributeTypes t ON t.CharacterAttributeTypeID = e.CharacterAttributeTypeID
    LEFT JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
    WHERE e.CharacterID = CharacterID AND (e.SceneID IS NULL OR o.SceneID IS NOT NULL)
    ORDER BY o.StoryIndex IS NOT NULL, o.StoryIndex, e.CreatedDate, e.CharacterAttributeEventID;
END //

CREATE OR REPLACE PROCEDURE CharacterAttributeEvent_Save(
    IN CharacterAttributeEventID INT,
    IN CharacterID INT,
    IN CharacterAttributeTypeID INT,
    IN SceneID INT,
    IN AttributeValue VARCHAR(500),
    IN Description TEXT)
BEGIN
    DECLARE v_CharacterAttributeEventID INT DEFAULT CharacterAttributeEventID;

    IF v_CharacterAttributeEventID = 0 THEN
        INSERT INTO CharacterAttributeEvents (CharacterID, CharacterAttributeTypeID, SceneID, AttributeValue, Description)
        VALUES (CharacterID, CharacterAttributeTypeID, SceneID, AttributeValue, Description);
        SET v_CharacterAttributeEventID = LAST_INSERT_ID();
    ELSE
        UPDATE CharacterAttributeEvents e
        SET e.CharacterAttributeTypeID = CharacterAttributeTypeID, e.SceneID = SceneID, e.AttributeValue = AttributeValue,
            e.Description = Description
        WHERE e.CharacterAttributeEventID = v_CharacterAttributeEventID;
    END IF;

    SELECT v_CharacterAttributeEventID;
END //

-- Knowledge of active characters in active scenes, in story order; a NULL argument leaves its
-- filter out. The two list procedures below share it.
CREATE OR REPLACE PROCEDURE CharacterKnowledge_ListFiltered(IN SceneID INT, IN CharacterID INT)
BEGIN
    SELECT k.CharacterKnowledgeID, k.CharacterID, ch.CharacterName, k.StoryAssetID, a.AssetName, k.PlotThreadID,
           pt.ThreadTitle, k.SceneID, o.SceneLabel, k.KnowledgeStateID, s.StateName AS KnowledgeStateName,
           k.SourceEventID, k.Description
    FROM CharacterKnowledge k
    JOIN Characters ch ON ch.CharacterID = k.CharacterID
    JOIN KnowledgeStates s ON s.KnowledgeStateID = k.KnowledgeStateID
    JOIN SceneStoryOrder o ON o.SceneID = k.SceneID
    LEFT JOIN StoryAssets a ON a.StoryAssetID = k.StoryAssetID
    LEFT JOIN PlotThreads pt ON pt.PlotThreadID = k.PlotThreadID
    WHERE ch.IsArchived = 0 AND (SceneID IS NULL OR k.SceneID = SceneID) AND (CharacterID IS NULL OR k.CharacterID = CharacterID)
    ORDER BY o.StoryIndex, ch.CharacterName, k.CharacterKnowledgeID;
END //

CREATE OR REPLACE PROCEDURE CharacterKnowledge_ListByScene(IN SceneID INT)
BEGIN
    CALL CharacterKnowledge_ListFiltered(SceneID, NULL);
END //

CREATE OR REPLACE PROCEDURE CharacterKnowledge_ListByCharacter(IN CharacterID INT)
BEGIN
    CALL CharacterKnowledge_ListFiltered(NULL, CharacterID);
END //

CREATE OR REPLACE PROCEDURE CharacterKnowledge_Save(
    IN CharacterKnowledgeID INT,
    IN CharacterID INT,
    IN StoryAssetID INT,
    IN PlotThreadID INT,
    IN SceneID INT,
    IN KnowledgeStateID INT,
    IN SourceEventID INT,
    IN Description TEXT)
BEGIN
    DECLARE v_CharacterKnowledgeID INT DEFAULT CharacterKnowledgeID;

    IF v_CharacterKnowledgeID = 0 THEN
        INSERT INTO CharacterKnowledge (CharacterID, StoryAssetID, PlotThreadID, SceneID, KnowledgeStateID, SourceEventID, Description)
        VALUES (CharacterID, StoryAssetID, PlotThreadID, SceneID, KnowledgeStateID, SourceEventID, Description);
        SET v_CharacterKnowledgeID = LAST_INSERT_ID();
    ELSE
        UPDATE CharacterKnowledge k
        SET k.StoryAssetID = StoryAssetID, k.PlotThreadID = PlotThreadID, k.SceneID = SceneID,
            k.KnowledgeStateID = KnowledgeStateID, k.SourceEventID = SourceEventID, k.Description = Description
        WHERE k.CharacterKnowledgeID = v_CharacterKnowledgeID;
    END IF;

    SELECT v_CharacterKnowledgeID;
END //

CREATE OR REPLACE PROCEDURE CharacterKnowledge_Delete(IN CharacterKnowledgeID INT)
BEGIN
    DELETE k FROM CharacterKnowledge k WHERE k.CharacterKnowledgeID = CharacterKnowledgeID;
END //

CREATE OR REPLACE PROCEDURE Relationship_ListByProject(IN ProjectID INT)
BEGIN
    SELECT r.* FROM RelationshipRows r WHERE r.ProjectID = ProjectID
    ORDER BY r.CharacterAName, r.CharacterBName, r.CharacterRelationshipID;
END //

CREATE OR REPLACE PROCEDURE Relationship_ListByCharacter(IN CharacterID INT)
BEGIN
    SELECT r.* FROM RelationshipRows r WHERE CharacterID IN (r.CharacterAID, r.CharacterBID)
    ORDER BY r.CharacterAName, r.CharacterBName, r.CharacterRelationshipID;
END //

CREATE OR REPLACE PROCEDURE Relationship_ListInitialByCharacter(IN CharacterID INT)
BEGIN
    SELECT r.* FROM RelationshipRows r WHERE CharacterID IN (r.CharacterAID, r.CharacterBID) AND r.IsInitialRelationship = 1
    ORDER BY r.CharacterAName, r.CharacterBName, r.CharacterRelationshipID;
END //

CREATE OR REPLACE PROCEDURE Relationship_Save(
    IN CharacterRelationshipID INT,
    IN ProjectID INT,
    IN CharacterAID INT,
    IN CharacterBID INT,
    IN RelationshipTypeID INT,
    IN IsPermanent TINYINT(1),
    IN StartSceneID INT,
    IN EndSceneID INT,
    IN IsKnownToReader TINYINT(1),
    IN Notes TEXT,
    IN IsInitialRelationship TINYINT(1),
    IN InitialBookID INT,
    IN ReaderInitiallyKnows TINYINT(1),
    IN InitialRelationshipStateID INT,
    IN InitialIntensity INT,
    IN IsReciprocal TINYINT(1))
BEGIN
    DECLARE v_CharacterRelationshipID INT DEFAULT CharacterRelationshipID;

    IF v_CharacterRelationshipID = 0 THEN
        INSERT INTO CharacterRelationships (ProjectID, CharacterAID, CharacterBID, RelationshipTypeID, IsPermanent, StartSceneID,
                                            EndSceneID, IsKnownToReader, Notes, IsInitialRelationship, InitialBookID,
                                            ReaderInitiallyKnows, InitialRelationshipStateID, InitialIntensity, IsReciprocal)
        VALUES (ProjectID, CharacterAID, CharacterBID, RelationshipTypeID, IsPermanent, StartSceneID,
                EndSceneID, IsKnownToReader, Notes, IsInitialRelationship, InitialBookID,
                ReaderInitiallyKnows, InitialRelationshipStateID, InitialIntensity, IsReciprocal);
        SET v_CharacterRelationshipID = LAST_INSERT_ID();
    ELSE
        UPDATE CharacterRelationships r
        SET r.CharacterAID = CharacterAID, r.CharacterBID = CharacterBID, r.RelationshipTypeID = RelationshipTypeID,
            r.IsPermanent = IsPermanent, r.StartSceneID = StartSceneID, r.EndSceneID = EndSceneID,
            r.IsKnownToReader = IsKnownToReader, r.Notes = Notes, r.IsInitialRelationship = IsInitialRelationship,
            r.InitialBookID = InitialBookID, r.ReaderInitiallyKnows = ReaderInitiallyKnows,
            r.InitialRelationshipStateID = InitialRelationshipStateID, r.InitialIntensity = InitialIntensity,
            r.IsReciprocal = IsReciprocal
        WHERE r.CharacterRelationshipID = v_CharacterRelationshipID;
    END IF;

    SELECT v_CharacterRelationshipID;
END //

CREATE OR REPLACE PROCEDURE Relationship_Archive(IN CharacterRelationshipID INT)
BEGIN
    UPDATE CharacterRelationships r SET r.IsArchived = 1 WHERE r.CharacterRelationshipID = CharacterRelationshipID;
END //

CREATE OR REPLACE PROCEDURE RelationshipEvent_ListByScene(IN SceneID INT)
BEGIN
    SELECT e.* FROM RelationshipEventRows e WHERE e.SceneID = SceneID
    ORDER BY e.CreatedDate, e.RelationshipEventID;
END //

-- The events of the character's relationships in story order, so that the last event of a
-- relationship is its current state.
CREATE OR REPLACE PROCEDURE RelationshipEvent_ListByCharacter(IN CharacterID INT)
BEGIN
    SELECT e.* FROM RelationshipEventRows e WHERE CharacterID IN (e.CharacterAID, e.CharacterBID)
    ORDER BY e.StoryIndex, e.CreatedDate, e.RelationshipEventID;
END //

CREATE OR REPLACE PROCEDURE RelationshipEvent_Save(
    IN RelationshipEventID INT,
    IN CharacterRelationshipID INT,
    IN SceneID INT,
    IN RelationshipStateID INT,
    IN Intensity INT,
    IN IsKnownToOtherCharacter TINYINT(1),
    IN Description TEXT)
BEGIN
    DECLARE v_RelationshipEventID INT DEFAULT RelationshipEventID;

    IF v_RelationshipEventID = 0 THEN
        INSERT INTO RelationshipEvents (CharacterRelationshipID, SceneID, RelationshipStateID, Intensity, IsKnownToOtherCharacter, Description)
        VALUES (CharacterRelationshipID, SceneID, RelationshipStateID, Intensity, IsKnownToOtherCharacter, Description);
        SET v_RelationshipEventID = LAST_INSERT_ID();
    ELSE
        UPDATE RelationshipEvents e
        SET e.CharacterRelationshipID = CharacterRelationshipID, e.SceneID = SceneID, e.RelationshipStateID = RelationshipStateID,
            e.Intensity = Intensity, e.IsKnownToOtherCharacter = IsKnownToOtherCharacter, e.Description = Description
        WHERE e.RelationshipEventID = v_RelationshipEventID;
    END IF;

    SELECT v_RelationshipEventID;
END //

CREATE OR REPLACE PROCEDURE RelationshipEvent_Delete(IN RelationshipEventID INT)
BEGIN
    DELETE e FROM RelationshipEvents e WHERE e.RelationshipEventID = RelationshipEventID;
END //

-- Everything the map needs to place relationships at a story point; the service works out the
-- story order from the sort orders.
CREATE OR REPLACE PROCEDURE RelationshipMap_GetByProject(IN ProjectID INT)
BEGIN
    CALL Character_ListByProject(ProjectID);
    CALL Book_ListByProject(ProjectID);

    SELECT c.ChapterID, c.BookID, CAST(c.ChapterNumber AS DOUBLE) AS ChapterNumber, c.ChapterTitle, c.SortOrder
    FROM Chapters c
    JOIN Books b ON b.BookID = c.BookID
    WHERE b.ProjectID = ProjectID AND b.IsArchived = 0 AND c.IsArchived = 0
    ORDER BY b.SortOrder, c.SortOrder, c.ChapterID;

    SELECT s.SceneID, s.ChapterID, CAST(s.SceneNumber AS DOUBLE) AS SceneNumber, s.SceneTitle, s.SortOrder
    FROM Scenes s
    JOIN SceneStoryOrder o ON o.SceneID = s.SceneID
    WHERE o.ProjectID = ProjectID
    ORDER BY o.StoryIndex;

    CALL Relationship_ListByProject(ProjectID);

    SELECT e.* FROM RelationshipEventRows e WHERE e.ProjectID = ProjectID
    ORDER BY e.StoryIndex, e.CreatedDate, e.RelationshipEventID;

    SELECT c.RelationshipCategoryID, c.CategoryName, c.SortOrder
    FROM RelationshipCategories c
    WHERE c.IsActive = 1
    ORDER BY c.SortOrder, c.CategoryName;
END //

-- ---------------------------------------------------------------------------------------------
-- Story dynamics. Dynamics_CollectIssues fills the temporary table DynamicsIssueRows with the
-- project's advisory issues; the procedures below pick theirs from it.
-- ---------------------------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE Dynamics_CollectIssues(IN ProjectId INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS DynamicsIssueRows;
    CREATE TEMPORARY TABLE DynamicsIssueRows (
        Category VARCHAR(50) NOT NULL,
        Title VARCHAR(500) NOT NULL,
        Detail TEXT NULL,
        SceneID INT NULL,
        CharacterID INT NULL,
        OtherCharacterID INT NULL,
        CharacterRelationshipID INT NULL,
        StoryIndex INT NOT NULL
    );

    -- A main character (importance 8 or more) absent from five or more scenes in a row after an
    -- appearance. The issue points at the first scene they miss.
    INSERT INTO DynamicsIssueRows (Category, Title, Detail, SceneID, CharacterID, StoryIndex)
    SELECT 'Neglected arc', CONCAT(g.CharacterName, ' is absent for ', g.Gap, ' scenes in a row'),
           CONCAT('Last seen in ', g.SceneLabel, '.'), n.SceneID, g.CharacterID, n.StoryIndex
    FROM (
        SELECT a.CharacterID, a.CharacterName, a.SceneLabel, a.StoryIndex,
               COALESCE(LEAD(a.StoryIndex) OVER (PARTITION BY a.CharacterID ORDER BY a.StoryIndex),
                        (SELECT COUNT(*) FROM SceneStoryOrder o WHERE o.ProjectID = ProjectId) + 1) - a.StoryIndex - 1 AS Gap
        FROM SceneCharacterRows a
        JOIN Characters ch ON ch.CharacterID = a.CharacterID
        WHERE a.ProjectID = ProjectId AND ch.CharacterImportance >= 8
    ) g
    JOIN SceneStoryOrder n ON n.ProjectID = ProjectId AND n.StoryIndex = g.StoryIndex + 1
    WHERE g.Gap >= 5;

    -- Consecutive events of one relationship whose intensity moves by 5 or more.
    INSERT INTO DynamicsIssueRows (Category, Title, Detail, SceneID, CharacterID, OtherCharacterID, CharacterRelationshipID, StoryIndex)
    SELECT 'Abrupt transition', CONCAT(e.CharacterAName, ' and ', e.CharacterBName, ': intensity ', e.PreviousIntensity, ' to ', e.Intensity),
           CONCAT('From ', e.PreviousSceneLabel, ' to ', e.SceneLabel, '.'), e.SceneID, e.CharacterAID, e.CharacterBID,
           e.CharacterRelationshipID, e.StoryIndex
    FROM (
        SELECT r.*, LAG(r.Intensity) OVER w AS PreviousIntensity, LAG(r.SceneLabel) OVER w AS PreviousSceneLabel
        FROM RelationshipEventRows r
        WHERE r.ProjectID = ProjectId
        WINDOW w AS (PARTITION BY r.CharacterRelationshipID ORDER BY r.StoryIndex, r.CreatedDate, r.RelationshipEventID)
    ) e
    WHERE ABS(e.Intensity - e.PreviousIntensity) >= 5;

    -- A character who only suspects something (the same asset or thread) that they knew earlier.
    INSERT INTO DynamicsIssueRows (Category, Title, Detail, SceneID, CharacterID, StoryIndex)
    SELECT 'Knowledge jump', CONCAT(j.CharacterName, ' only suspects ', j.Subject, ' after knowing it'),
           CONCAT('Knew it in ', j.KnownSceneLabel, '; suspects it in ', j.SceneLabel, '.'), j.SceneID, j.CharacterID, j.StoryIndex
    FROM (
        SELECT k.SceneID, k.CharacterID, ch.CharacterName, o.SceneLabel, o.StoryIndex,
               COALESCE(a.AssetName, pt.ThreadTitle, k.Description, 'something') AS Subject,
               (SELECT ko.SceneLabel
                FROM CharacterKnowledge e
                JOIN KnowledgeStates es ON es.KnowledgeStateID = e.KnowledgeStateID
                JOIN SceneStoryOrder ko ON ko.SceneID = e.SceneID
                WHERE e.CharacterID = k.CharacterID AND es.StateName = 'Knows' AND ko.StoryIndex < o.StoryIndex
                  AND (e.StoryAssetID = k.StoryAssetID OR e.PlotThreadID = k.PlotThreadID)
                ORDER BY ko.StoryIndex
                LIMIT 1) AS KnownSceneLabel
        FROM CharacterKnowledge k
        JOIN KnowledgeStates s ON s.KnowledgeStateID = k.KnowledgeStateID
        JOIN Characters ch ON ch.CharacterID = k.CharacterID
        JOIN SceneStoryOrder o ON o.SceneID = k.SceneID
        LEFT JOIN StoryAssets a ON a.StoryAssetID = k.StoryAssetID
        LEFT JOIN PlotThreads pt ON pt.PlotThreadID = k.PlotThreadID
        WHERE o.ProjectID = ProjectId AND s.StateName = 'Suspects' AND ch.IsArchived = 0
    ) j
    WHERE j.KnownSceneLabel IS NOT NULL;
END //

CREATE OR REPLACE PROCEDURE Dynamics_StoryDashboard(IN ProjectId INT)
BEGIN
    -- Pairs of characters who share scenes, the busiest pairs first.
    SELECT a.CharacterID AS CharacterAID, a.CharacterName AS CharacterAName, b.CharacterID AS CharacterBID,
           b.CharacterName AS CharacterBName, COUNT(*) AS SharedSceneCount,
           SUBSTRING_INDEX(GROUP_CONCAT(a.SceneLabel ORDER BY a.StoryIndex SEPARATOR '\n'), '\n', 1) AS FirstSceneLabel,
           SUBSTRING_INDEX(GROUP_CONCAT(a.SceneLabel ORDER BY a.StoryIndex DESC SEPARATOR '\n'), '\n', 1) AS LastSceneLabel
    FROM SceneCharacterRows a
    JOIN SceneCharacterRows b ON b.SceneID = a.SceneID AND b.CharacterID > a.CharacterID
    WHERE a.ProjectID = ProjectId
    GROUP BY a.CharacterID, a.CharacterName, b.CharacterID, b.CharacterName
    ORDER BY SharedSceneCount DESC, CharacterAName, CharacterBName;

    CALL Dynamics_CollectIssues(ProjectId);
    SELECT d.Category, d.Title, d.Detail, d.SceneID FROM DynamicsIssueRows d ORDER BY d.StoryIndex, d.Category;
END //

-- The scenes in which the character appears or changes, with what changed there.
CREATE OR REPLACE PROCEDURE Dynamics_CharacterArc(IN CharacterId INT)
BEGIN
    CALL Character_Get(CharacterId);

    SELECT o.SceneID, o.SceneLabel, a.RoleInSceneTypeName, a.EmotionalState, a.PhysicalCondition,
           (SELECT GROUP_CONCAT(CONCAT(t.TypeName, ': ', e.AttributeValue) ORDER BY e.CreatedDate, e.CharacterAttributeEventID SEPARATOR '; ')
            FROM CharacterAttributeEvents e
            JOIN CharacterAttributeTypes t ON t.CharacterAttributeTypeID = e.CharacterAttributeTypeID
            WHERE e.CharacterID = CharacterId AND e.SceneID = o.SceneID) AS AttributeChanges
    FROM SceneStoryOrder o
    LEFT JOIN SceneCharacterRows a ON a.SceneID = o.SceneID AND a.CharacterID = CharacterId
    WHERE o.SceneID IN (SELECT sc.SceneID FROM SceneCharacters sc WHERE sc.CharacterID = CharacterId
                        UNION SELECT e.SceneID FROM CharacterAttributeEvents e WHERE e.CharacterID = CharacterId)
    ORDER BY o.StoryIndex;

    CALL RelationshipEvent_ListByCharacter(CharacterId);
    CALL CharacterKnowledge_ListByCharacter(CharacterId);

    CALL Dynamics_CollectIssues((SELECT ch.ProjectID FROM Characters ch WHERE ch.CharacterID = CharacterId));
    SELECT d.Category, d.Title, d.Detail, d.SceneID FROM DynamicsIssueRows d
    WHERE CharacterId IN (d.CharacterID, d.OtherCharacterID) ORDER BY d.StoryIndex, d.Category;
END //

CREATE OR REPLACE PROCEDURE Dynamics_RelationshipEvolution(IN CharacterRelationshipId INT)
BEGIN
    SELECT r.* FROM RelationshipRows r WHERE r.CharacterRelationshipID = CharacterRelationshipId;

    SELECT e.SceneID, e.SceneLabel, e.RelationshipStateName, e.Intensity,
           e.Intensity - LAG(e.Intensity) OVER (ORDER BY e.StoryIndex, e.CreatedDate, e.RelationshipEventID) AS IntensityChange,
           e.IsKnownToOtherCharacter, e.Description
    FROM RelationshipEventRows e
    WHERE e.CharacterRelationshipID = CharacterRelationshipId
    ORDER BY e.StoryIndex, e.CreatedDate, e.RelationshipEventID;

    CALL Dynamics_CollectIssues((SELECT r.ProjectID FROM CharacterRelationships r WHERE r.CharacterRelationshipID = CharacterRelationshipId));
    SELECT d.Category, d.Title, d.Detail, d.SceneID FROM DynamicsIssueRows d
    WHERE d.CharacterRelationshipID = CharacterRelationshipId ORDER BY d.StoryIndex;
END //

CREATE OR REPLACE PROCEDURE Dynamics_KnowledgeTimeline(IN CharacterId INT)
BEGIN
    CALL Character_Get(CharacterId);
    CALL CharacterKnowledge_ListByCharacter(CharacterId);

    CALL Dynamics_CollectIssues((SELECT ch.ProjectID FROM Characters ch WHERE ch.CharacterID = CharacterId));
    SELECT d.Category, d.Title, d.Detail, d.SceneID FROM DynamicsIssueRows d
    WHERE d.CharacterID = CharacterId AND d.Category = 'Knowledge jump' ORDER BY d.StoryIndex;
END //

DELIMITER ;
