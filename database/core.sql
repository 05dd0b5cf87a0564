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

CREATE TABLE IF NOT EXISTS LocationRelationshipTypes (
    LocationRelationshipTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS AssetKinds (
    AssetKindID INT AUTO_INCREMENT PRIMARY KEY,
    KindName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS AssetStates (
    AssetStateID INT AUTO_INCREMENT PRIMARY KEY,
    StateName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS AssetEventTypes (
    AssetEventTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS AssetDependencyTypes (
    AssetDependencyTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS AssetCustodyEventTypes (
    AssetCustodyEventTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS CustodyRoles (
    CustodyRoleID INT AUTO_INCREMENT PRIMARY KEY,
    RoleName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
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
-- Story assets, their events, dependencies and custody; where assets are seen; links between locations
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS LocationRelationships (
    LocationRelationshipID INT AUTO_INCREMENT PRIMARY KEY,
    FromLocationID INT NOT NULL,
    ToLocationID INT NOT NULL,
    LocationRelationshipTypeID INT NOT NULL,
    IsBidirectional TINYINT(1) NOT NULL DEFAULT 0,
    Strength INT NULL,
    CanHearNormalSpeech TINYINT(1) NOT NULL DEFAULT 0,
    CanHearLoudNoise TINYINT(1) NOT NULL DEFAULT 0,
    CanSeeMovement TINYINT(1) NOT NULL DEFAULT 0,
    CanSeeClearly TINYINT(1) NOT NULL DEFAULT 0,
    CanTravelDirectly TINYINT(1) NOT NULL DEFAULT 0,
    Notes TEXT NULL,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    CHECK (FromLocationID <> ToLocationID),
    FOREIGN KEY (FromLocationID) REFERENCES Locations (LocationID),
    FOREIGN KEY (ToLocationID) REFERENCES Locations (LocationID),
    FOREIGN KEY (LocationRelationshipTypeID) REFERENCES LocationRelationshipTypes (LocationRelationshipTypeID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS StoryAssets (
    StoryAssetID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    AssetName VARCHAR(200) NOT NULL,
    AssetKindID INT NOT NULL,
    Description TEXT NULL,
    Importance TINYINT NOT NULL DEFAULT 5 CHECK (Importance BETWEEN 1 AND 10),
    CurrentStateID INT NULL,
    CurrentLocationID INT NULL,
    IsResolved TINYINT(1) NOT NULL DEFAULT 0,
    ShowInQuickAddBar TINYINT(1) NOT NULL DEFAULT 0,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    INDEX IX_StoryAssets_Project (ProjectID, AssetName),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (AssetKindID) REFERENCES AssetKinds (AssetKindID),
    FOREIGN KEY (CurrentStateID) REFERENCES AssetStates (AssetStateID),
    FOREIGN KEY (CurrentLocationID) REFERENCES Locations (LocationID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS AssetEvents (
    AssetEventID INT AUTO_INCREMENT PRIMARY KEY,
    StoryAssetID INT NOT NULL,
    SceneID INT NOT NULL,
    AssetEventTypeID INT NOT NULL,
    FromStateID INT NULL,
    ToStateID INT NULL,
    EventTitle VARCHAR(200) NOT NULL,
    EventDescription TEXT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (StoryAssetID) REFERENCES StoryAssets (StoryAssetID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (AssetEventTypeID) REFERENCES AssetEventTypes (AssetEventTypeID),
    FOREIGN KEY (FromStateID) REFERENCES AssetStates (AssetStateID),
    FOREIGN KEY (ToStateID) REFERENCES AssetStates (AssetStateID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS AssetDependencies (
    AssetDependencyID INT AUTO_INCREMENT PRIMARY KEY,
    SourceAssetID INT NOT NULL,
    TargetAssetID INT NOT NULL,
    AssetDependencyTypeID INT NOT NULL,
    SourceRequiredStateID INT NULL,
    TargetBlockedStateID INT NULL,
    Description TEXT NULL,
    CHECK (SourceAssetID <> TargetAssetID),
    FOREIGN KEY (SourceAssetID) REFERENCES StoryAssets (StoryAssetID),
    FOREIGN KEY (TargetAssetID) REFERENCES StoryAssets (StoryAssetID),
    FOREIGN KEY (AssetDependencyTypeID) REFERENCES AssetDependencyTypes (AssetDependencyTypeID),
    FOREIGN KEY (SourceRequiredStateID) REFERENCES AssetStates (AssetStateID),
    FOREIGN KEY (TargetBlockedStateID) REFERENCES AssetStates (AssetStateID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS AssetCustodyEvents (
    AssetCustodyEventID INT AUTO_INCREMENT PRIMARY KEY,
    StoryAssetID INT NOT NULL,
    SceneID INT NOT NULL,
    AssetCustodyEventTypeID INT NOT NULL,
    Description TEXT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (StoryAssetID) REFERENCES StoryAssets (StoryAssetID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (AssetCustodyEventTypeID) REFERENCES AssetCustodyEventTypes (AssetCustodyEventTypeID)
) ENGINE = InnoDB;

-- Each custodian is a character or a free-text name.
CREATE TABLE IF NOT EXISTS AssetCustodyEventCustodians (
    AssetCustodyEventCustodianID INT AUTO_INCREMENT PRIMARY KEY,
    AssetCustodyEventID INT NOT NULL,
    CharacterID INT NULL,
    CustodianName VARCHAR(200) NULL,
    CustodyRoleID INT NOT NULL,
    FOREIGN KEY (AssetCustodyEventID) REFERENCES AssetCustodyEvents (AssetCustodyEventID) ON DELETE CASCADE,
    FOREIGN KEY (CharacterID) REFERENCES Characters (CharacterID),
    FOREIGN KEY (CustodyRoleID) REFERENCES CustodyRoles (CustodyRoleID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS SceneAssetLocations (
    SceneAssetLocationID INT AUTO_INCREMENT PRIMARY KEY,
    SceneID INT NOT NULL,
    StoryAssetID INT NOT NULL,
    LocationID INT NOT NULL,
    Description TEXT NULL,
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (StoryAssetID) REFERENCES StoryAssets (StoryAssetID),
    FOREIGN KEY (LocationID) REFERENCES Locations (LocationID)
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

INSERT IGNORE INTO LocationRelationshipTypes (TypeName, SortOrder) VALUES
    ('Adjacent', 1), ('Nearby', 2), ('Connected', 3), ('Within Sight', 4), ('Distant', 5);

INSERT IGNORE INTO AssetKinds (KindName, SortOrder) VALUES
    ('Physical Object', 1), ('Object', 2), ('Document', 3), ('Clue', 4), ('Weapon', 5), ('Information', 6), ('Other', 7);

INSERT IGNORE INTO AssetStates (StateName, SortOrder) VALUES
    ('Unknown', 1), ('Known', 2), ('Hidden', 3), ('Found', 4), ('Lost', 5), ('Changed', 6), ('Damaged', 7), ('Destroyed', 8);

INSERT IGNORE INTO AssetEventTypes (TypeName, SortOrder) VALUES
    ('Mentioned', 1), ('Introduced', 2), ('Used', 3), ('Discovered', 4), ('Revealed', 5), ('State Changed', 6);

INSERT IGNORE INTO AssetDependencyTypes (TypeName, SortOrder) VALUES
    ('Requires', 1), ('Unlocks', 2), ('Reveals', 3), ('Blocks', 4);

INSERT IGNORE INTO AssetCustodyEventTypes (TypeName, SortOrder) VALUES
    ('Has', 1), ('Receives', 2), ('Gives Away', 3), ('Loses', 4), ('Finds', 5);

INSERT IGNORE INTO CustodyRoles (RoleName, SortOrder) VALUES
    ('Has Custody', 1), ('Holder', 2), ('Owner', 3);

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

CREATE OR REPLACE PROCEDURE AssetLookup_All()
BEGIN
    SELECT k.AssetKindID, k.KindName FROM AssetKinds k WHERE k.IsActive = 1 ORDER BY k.SortOrder;
    SELECT s.AssetStateID, s.StateName FROM AssetStates s WHERE s.IsActive = 1 ORDER BY s.SortOrder;
    SELECT e.AssetEventTypeID, e.TypeName FROM AssetEventTypes e WHERE e.IsActive = 1 ORDER BY e.SortOrder;
    SELECT d.AssetDependencyTypeID, d.TypeName FROM AssetDependencyTypes d WHERE d.IsActive = 1 ORDER BY d.SortOrder;
    SELECT c.AssetCustodyEventTypeID, c.TypeName FROM AssetCustodyEventTypes c WHERE c.IsActive = 1 ORDER BY c.SortOrder;
    SELECT r.CustodyRoleID, r.RoleName FROM CustodyRoles r WHERE r.IsActive = 1 ORDER BY r.SortOrder;
END //

CREATE OR REPLACE PROCEDURE StoryAsset_ListByProject(IN projectId INT)
BEGIN
    SELECT a.StoryAssetID, a.ProjectID, a.AssetName, a.AssetKindID, k.KindName, a.Description, a.Importance,
           a.CurrentStateID, a.CurrentLocationID, l.LocationName AS CurrentLocationName, a.IsResolved, a.ShowInQuickAddBar
    FROM StoryAssets a
    JOIN AssetKinds k ON k.AssetKindID = a.AssetKindID
    LEFT JOIN Locations l ON l.LocationID = a.CurrentLocationID AND l.IsArchived = 0
    WHERE a.ProjectID = projectId AND a.IsArchived = 0
    ORDER BY a.AssetName, a.StoryAssetID;
END //

CREATE OR REPLACE PROCEDURE StoryAsset_Get(IN storyAssetId INT)
BEGIN
    SELECT a.StoryAssetID, a.ProjectID, a.AssetName, a.AssetKindID, k.KindName, a.Description, a.Importance,
           a.CurrentStateID, a.CurrentLocationID, l.LocationName AS CurrentLocationName, a.IsResolved, a.ShowInQuickAddBar
    FROM StoryAssets a
    JOIN AssetKinds k ON k.AssetKindID = a.AssetKindID
    LEFT JOIN Locations l ON l.LocationID = a.CurrentLocationID AND l.IsArchived = 0
    WHERE a.StoryAssetID = storyAssetId AND a.IsArchived = 0;
END //

CREATE OR REPLACE PROCEDURE StoryAsset_Save(
    IN storyAssetId INT,
    IN projectId INT,
    IN assetName VARCHAR(200),
    IN assetKindId INT,
    IN description TEXT,
    IN importance INT,
    IN currentStateId INT,
    IN currentLocationId INT,
    IN isResolved TINYINT(1),
    IN showInQuickAddBar TINYINT(1))
BEGIN
    DECLARE v_StoryAssetID INT DEFAULT storyAssetId;

    IF v_StoryAssetID = 0 THEN
        INSERT INTO StoryAssets (ProjectID, AssetName, AssetKindID, Description, Importance, CurrentStateID,
                                 CurrentLocationID, IsResolved, ShowInQuickAddBar)
        VALUES (projectId, assetName, assetKindId, description, importance, currentStateId,
                currentLocationId, isResolved, showInQuickAddBar);
        SET v_StoryAssetID = LAST_INSERT_ID();
    ELSE
        UPDATE StoryAssets a
        SET a.AssetName = assetName, a.AssetKindID = assetKindId, a.Description = description, a.Importance = importance,
            a.CurrentStateID = currentStateId, a.CurrentLocationID = currentLocationId, a.IsResolved = isResolved,
            a.ShowInQuickAddBar = showInQuickAddBar
        WHERE a.StoryAssetID = v_StoryAssetID;
    END IF;

    SELECT v_StoryAssetID;
END //

CREATE OR REPLACE PROCEDURE StoryAsset_Archive(IN storyAssetId INT)
BEGIN
    UPDATE StoryAssets a SET a.IsArchived = 1 WHERE a.StoryAssetID = storyAssetId;
END //

-- An asset's events in story order: book, chapter, then scene.
CREATE OR REPLACE PROCEDURE AssetEvent_ListByAsset(IN storyAssetId INT)
BEGIN
    SELECT e.AssetEventID, e.StoryAssetID, e.SceneID, s.SceneTitle, e.AssetEventTypeID, e.FromStateID, e.ToStateID,
           e.EventTitle, e.EventDescription
    FROM AssetEvents e
    JOIN Scenes s ON s.SceneID = e.SceneID AND s.IsArchived = 0
    JOIN Chapters c ON c.ChapterID = s.ChapterID AND c.IsArchived = 0
    JOIN Books b ON b.BookID = c.BookID AND b.IsArchived = 0
    WHERE e.StoryAssetID = storyAssetId
    ORDER BY b.SortOrder, b.BookNumber, c.SortOrder, s.SortOrder, s.SceneNumber, e.AssetEventID;
END //

-- Dependencies in which the asset is the source or the target, while the other asset is not archived.
CREATE OR REPLACE PROCEDURE AssetDependency_ListByAsset(IN storyAssetId INT)
BEGIN
    SELECT d.AssetDependencyID, d.SourceAssetID, d.TargetAssetID, d.AssetDependencyTypeID, d.SourceRequiredStateID,
           d.TargetBlockedStateID, d.Description
    FROM AssetDependencies d
    JOIN StoryAssets src ON src.StoryAssetID = d.SourceAssetID AND src.IsArchived = 0
    JOIN StoryAssets tgt ON tgt.StoryAssetID = d.TargetAssetID AND tgt.IsArchived = 0
    WHERE d.SourceAssetID = storyAssetId OR d.TargetAssetID = storyAssetId
    ORDER BY d.AssetDependencyID;
END //

-- Only two different assets of one project can depend on each other; otherwise nothing is saved
-- and the id returned is 0.
CREATE OR REPLACE PROCEDURE AssetDependency_Save(
    IN assetDependencyId INT,
    IN sourceAssetId INT,
    IN targetAssetId INT,
    IN assetDependencyTypeId INT,
    IN sourceRequiredStateId INT,
    IN targetBlockedStateId INT,
    IN description TEXT)
BEGIN
    DECLARE v_AssetDependencyID INT DEFAULT assetDependencyId;

    IF NOT EXISTS (
        SELECT 1 FROM StoryAssets src JOIN StoryAssets tgt ON tgt.ProjectID = src.ProjectID
        WHERE src.StoryAssetID = sourceAssetId AND tgt.StoryAssetID = targetAssetId AND src.StoryAssetID <> tgt.StoryAssetID) THEN
        SET v_AssetDependencyID = 0;
    ELSEIF v_AssetDependencyID = 0 THEN
        INSERT INTO AssetDependencies (SourceAssetID, TargetAssetID, AssetDependencyTypeID, SourceRequiredStateID,
                                       TargetBlockedStateID, Description)
        VALUES (sourceAssetId, targetAssetId, assetDependencyTypeId, sourceRequiredStateId, targetBlockedStateId, description);
        SET v_AssetDependencyID = LAST_INSERT_ID();
    ELSE
        UPDATE AssetDependencies d
        SET d.SourceAssetID = sourceAssetId, d.TargetAssetID = targetAssetId, d.AssetDependencyTypeID = assetDependencyTypeId,
            d.SourceRequiredStateID = sourceRequiredStateId, d.TargetBlockedStateID = targetBlockedStateId,
            d.Description = description
        WHERE d.AssetDependencyID = v_AssetDependencyID;
    END IF;

    SELECT v_AssetDependencyID;
END //

CREATE OR REPLACE PROCEDURE AssetDependency_Delete(IN assetDependencyId INT)
BEGIN
    DELETE d FROM AssetDependencies d WHERE d.AssetDependencyID = assetDependencyId;
END //

-- Custody events in story order, each with its custodians and their roles in one line.
CREATE OR REPLACE PROCEDURE AssetCustodyEvent_ListByAsset(IN storyAssetId INT)
BEGIN
    SELECT e.AssetCustodyEventID, e.StoryAssetID, e.SceneID, s.SceneTitle, e.AssetCustodyEventTypeID, e.Description,
           (SELECT GROUP_CONCAT(CONCAT(COALESCE(ch.CharacterName, cu.CustodianName), ' (', r.RoleName, ')')
                                ORDER BY cu.AssetCustodyEventCustodianID SEPARATOR ', ')
            FROM AssetCustodyEventCustodians cu
            JOIN CustodyRoles r ON r.CustodyRoleID = cu.CustodyRoleID
            LEFT JOIN Characters ch ON ch.CharacterID = cu.CharacterID
            WHERE cu.AssetCustodyEventID = e.AssetCustodyEventID) AS CustodianNames
    FROM AssetCustodyEvents e
    JOIN Scenes s ON s.SceneID = e.SceneID AND s.IsArchived = 0
    JOIN Chapters c ON c.ChapterID = s.ChapterID AND c.IsArchived = 0
    JOIN Books b ON b.BookID = c.BookID AND b.IsArchived = 0
    WHERE e.StoryAssetID = storyAssetId
    ORDER BY b.SortOrder, b.BookNumber, c.SortOrder, s.SortOrder, s.SceneNumber, e.AssetCustodyEventID;
END //

CREATE OR REPLACE PROCEDURE LocationLookup_All()
BEGIN
    SELECT t.LocationTypeID, t.TypeName FROM LocationTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT r.LocationRelationshipTypeID, r.TypeName FROM LocationRelationshipTypes r WHERE r.IsActive = 1 ORDER BY r.SortOrder;
END //

CREATE OR REPLACE PROCEDURE Location_Get(IN LocationID INT)
BEGIN
    SELECT l.LocationID, l.ProjectID, l.ParentLocationID, l.LocationName, l.LocationTypeID, l.Description, l.ShowInQuickAddBar
    FROM Locations l
    WHERE l.LocationID = LocationID AND l.IsArchived = 0;
END //

-- The parent must be a live location of the same project and not the location itself or one of
-- its own descendants; any other parent is stored as none, so the location stays in the tree.
CREATE OR REPLACE PROCEDURE Location_Save(
    IN LocationID INT,
    IN ProjectID INT,
    IN ParentLocationID INT,
    IN LocationName VARCHAR(200),
    IN LocationTypeID INT,
    IN Description TEXT,
    IN ShowInQuickAddBar TINYINT(1))
BEGIN
    DECLARE v_LocationID INT DEFAULT LocationID;
    DECLARE v_ParentID INT DEFAULT (
        SELECT p.LocationID FROM Locations p
        WHERE p.LocationID = ParentLocationID AND p.ProjectID = ProjectID AND p.IsArchived = 0);

    IF v_LocationID <> 0 AND v_ParentID IS NOT NULL AND EXISTS (
        WITH RECURSIVE ancestors AS (
            SELECT a.LocationID, a.ParentLocationID FROM Locations a WHERE a.LocationID = v_ParentID
            UNION
            SELECT a.LocationID, a.ParentLocationID FROM Locations a JOIN ancestors u ON a.LocationID = u.ParentLocationID
        )
        SELECT 1 FROM ancestors u WHERE u.LocationID = v_LocationID) THEN
        SET v_ParentID = NULL;
    END IF;

    IF v_LocationID = 0 THEN
        INSERT INTO Locations (ProjectID, ParentLocationID, LocationName, LocationTypeID, Description, ShowInQuickAddBar)
        VALUES (ProjectID, v_ParentID, LocationName, LocationTypeID, Description, ShowInQuickAddBar);
        SET v_LocationID = LAST_INSERT_ID();
    ELSE
        UPDATE Locations l
        SET l.ParentLocationID = v_ParentID, l.LocationName = LocationName, l.LocationTypeID = LocationTypeID,
            l.Description = Description, l.ShowInQuickAddBar = ShowInQuickAddBar
        WHERE l.LocationID = v_LocationID;
    END IF;

    SELECT v_LocationID;
END //

CREATE OR REPLACE PROCEDURE Location_Archive(IN LocationID INT)
BEGIN
    UPDATE Locations l SET l.IsArchived = 1 WHERE l.LocationID = LocationID;
END //

-- Relationships from or to the location whose other end is not archived.
CREATE OR REPLACE PROCEDURE LocationRelationship_ListByLocation(IN LocationID INT)
BEGIN
    SELECT r.LocationRelationshipID, r.FromLocationID, r.ToLocationID, r.LocationRelationshipTypeID, r.IsBidirectional,
           r.Strength, r.CanHearNormalSpeech, r.CanHearLoudNoise, r.CanSeeMovement, r.CanSeeClearly,
           r.CanTravelDirectly, r.Notes
    FROM LocationRelationships r
    JOIN Locations f ON f.LocationID = r.FromLocationID AND f.IsArchived = 0
    JOIN Locations t ON t.LocationID = r.ToLocationID AND t.IsArchived = 0
    WHERE r.IsArchived = 0 AND (r.FromLocationID = LocationID OR r.ToLocationID = LocationID)
    ORDER BY r.LocationRelationshipID;
END //

-- Only two different locations of one project can be related; otherwise nothing is saved and the
-- id returned is 0.
CREATE OR REPLACE PROCEDURE LocationRelationship_Save(
    IN LocationRelationshipID INT,
    IN FromLocationID INT,
    IN ToLocationID INT,
    IN LocationRelationshipTypeID INT,
    IN IsBidirectional TINYINT(1),
    IN Strength INT,
    IN CanHearNormalSpeech TINYINT(1),
    IN CanHearLoudNoise TINYINT(1),
    IN CanSeeMovement TINYINT(1),
    IN CanSeeClearly TINYINT(1),
    IN CanTravelDirectly TINYINT(1),
    IN Notes TEXT)
BEGIN
    DECLARE v_LocationRelationshipID INT DEFAULT LocationRelationshipID;

    IF NOT EXISTS (
        SELECT 1 FROM Locations f JOIN Locations t ON t.ProjectID = f.ProjectID
        WHERE f.LocationID = FromLocationID AND t.LocationID = ToLocationID AND f.LocationID <> t.LocationID) THEN
        SET v_LocationRelationshipID = 0;
    ELSEIF v_LocationRelationshipID = 0 THEN
        INSERT INTO LocationRelationships (FromLocationID, ToLocationID, LocationRelationshipTypeID, IsBidirectional, Strength,
                                           CanHearNormalSpeech, CanHearLoudNoise, CanSeeMovement, CanSeeClearly,
                                           CanTravelDirectly, Notes)
        VALUES (FromLocationID, ToLocationID, LocationRelationshipTypeID, IsBidirectional, Strength,
                CanHearNormalSpeech, CanHearLoudNoise, CanSeeMovement, CanSeeClearly, CanTravelDirectly, Notes);
        SET v_LocationRelationshipID = LAST_INSERT_ID();
    ELSE
        UPDATE LocationRelationships r
        SET r.FromLocationID = FromLocationID, r.ToLocationID = ToLocationID,
            r.LocationRelationshipTypeID = LocationRelationshipTypeID, r.IsBidirectional = IsBidirectional,
            r.Strength = Strength, r.CanHearNormalSpeech = CanHearNormalSpeech, r.CanHearLoudNoise = CanHearLoudNoise,
            r.CanSeeMovement = CanSeeMovement, r.CanSeeClearly = CanSeeClearly, r.CanTravelDirectly = CanTravelDirectly,
            r.Notes = Notes
        WHERE r.LocationRelationshipID = v_LocationRelationshipID;
    END IF;

    SELECT v_LocationRelationshipID;
END //

CREATE OR REPLACE PROCEDURE LocationRelationship_Archive(IN LocationRelationshipID INT)
BEGIN
    UPDATE LocationRelationships r SET r.IsArchived = 1 WHERE r.LocationRelationshipID = LocationRelationshipID;
END //

-- Scenes set at the location (their primary location), in story order.
CREATE OR REPLACE PROCEDURE LocationScene_ListByLocation(IN LocationID INT)
BEGIN
    SELECT s.SceneID, s.ChapterID, s.SceneNumber, s.SceneTitle, s.Summary, s.PrimaryLocationID, s.SortOrder
    FROM Scenes s
    JOIN Chapters c ON c.ChapterID = s.ChapterID AND c.IsArchived = 0
    JOIN Books b ON b.BookID = c.BookID AND b.IsArchived = 0
    WHERE s.PrimaryLocationID = LocationID AND s.IsArchived = 0
    ORDER BY b.SortOrder, b.BookNumber, c.SortOrder, s.SortOrder, s.SceneNumber, s.SceneID;
END //

-- Scene appearances of characters who are at, enter from or leave to the location, in story order.
CREATE OR REPLACE PROCEDURE LocationCharacter_ListByLocation(IN LocationID INT)
BEGIN
    SELECT sc.SceneCharacterID, sc.SceneID, sc.CharacterID, ch.CharacterName, sc.RoleInSceneTypeID, sc.PresenceTypeID,
           sc.LocationID, sc.EntryLocationID, sc.ExitLocationID, sc.AppearanceNotes, rt.TypeName AS RoleInSceneTypeName,
           b.BookTitle, c.ChapterNumber, s.SceneNumber, s.SceneTitle
    FROM SceneCharacters sc
    JOIN Characters ch ON ch.CharacterID = sc.CharacterID AND ch.IsArchived = 0
    JOIN Scenes s ON s.SceneID = sc.SceneID AND s.IsArchived = 0
    JOIN Chapters c ON c.ChapterID = s.ChapterID AND c.IsArchived = 0
    JOIN Books b ON b.BookID = c.BookID AND b.IsArchived = 0
    LEFT JOIN CharacterRoleInSceneTypes rt ON rt.CharacterRoleInSceneTypeID = sc.RoleInSceneTypeID
    WHERE LocationID IN (sc.LocationID, sc.EntryLocationID, sc.ExitLocationID)
    ORDER BY b.SortOrder, b.BookNumber, c.SortOrder, s.SortOrder, s.SceneNumber, ch.CharacterName;
END //

-- Assets placed at the location in scenes, in story order.
CREATE OR REPLACE PROCEDURE SceneAssetLocation_ListByLocation(IN LocationID INT)
BEGIN
    SELECT sal.SceneAssetLocationID, sal.SceneID, s.SceneTitle, sal.StoryAssetID, a.AssetName, sal.LocationID, sal.Description
    FROM SceneAssetLocations sal
    JOIN StoryAssets a ON a.StoryAssetID = sal.StoryAssetID AND a.IsArchived = 0
    JOIN Scenes s ON s.SceneID = sal.SceneID AND s.IsArchived = 0
    JOIN Chapters c ON c.ChapterID = s.ChapterID AND c.IsArchived = 0
    JOIN Books b ON b.BookID = c.BookID AND b.IsArchived = 0
    WHERE sal.LocationID = LocationID
    ORDER BY b.SortOrder, b.BookNumber, c.SortOrder, s.SortOrder, s.SceneNumber, a.AssetName;
END //

DELIMITER ;
