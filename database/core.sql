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

CREATE TABLE IF NOT EXISTS SceneNoteTypes (
    SceneNoteTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS SceneAttachmentTypes (
    SceneAttachmentTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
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

CREATE TABLE IF NOT EXISTS SceneDependencyTypes (
    SceneDependencyTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS WarningTypes (
    WarningTypeID INT AUTO_INCREMENT PRIMARY KEY,
    TypeName VARCHAR(100) NOT NULL UNIQUE,
    SortOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
) ENGINE = InnoDB;

-- SortOrder ranks the severities, most severe first.
CREATE TABLE IF NOT EXISTS WarningSeverities (
    WarningSeverityID INT AUTO_INCREMENT PRIMARY KEY,
    SeverityName VARCHAR(100) NOT NULL UNIQUE,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
-- Scene purposes, metric values and dependencies; continuity warnings and validation runs
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS ScenePurposes (
    SceneID INT NOT NULL,
    ScenePurposeTypeID INT NOT NULL,
    PRIMARY KEY (SceneID, ScenePurposeTypeID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (ScenePurposeTypeID) REFERENCES ScenePurposeTypes (ScenePurposeTypeID)
) ENGINE = InnoDB;

-- The target scene needs the source scene, which must come first in story order.
CREATE TABLE IF NOT EXISTS SceneDependencies (
    SceneDependencyID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    SourceSceneID INT NOT NULL,
    TargetSceneID INT NOT NULL,
    SceneDependencyTypeID INT NOT NULL,
    Description TEXT NULL,
    IsHardDependency TINYINT(1) NOT NULL DEFAULT 0,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    CHECK (SourceSceneID <> TargetSceneID),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (SourceSceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (TargetSceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (SceneDependencyTypeID) REFERENCES SceneDependencyTypes (SceneDependencyTypeID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ContinuityValidationRuns (
    ValidationRunID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NULL,
    BookID INT NULL,
    SceneID INT NULL,
    RunReason VARCHAR(50) NOT NULL,
    StartedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    CompletedDate DATETIME(6) NULL,
    WarningCount INT NOT NULL DEFAULT 0,
    NewWarningCount INT NOT NULL DEFAULT 0,
    ResolvedWarningCount INT NOT NULL DEFAULT 0
) ENGINE = InnoDB;

-- One row per finding. WarningKey names the rule and the row it was found on, so a finding seen
-- again updates its row and keeps its dismissed and intentional flags; IsActive = 0 retires it.
-- Source is the check that owns the row: Validation, Dynamics or Dependency.
CREATE TABLE IF NOT EXISTS ContinuityWarnings (
    ContinuityWarningID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    BookID INT NULL,
    SceneID INT NULL,
    WarningTypeID INT NOT NULL,
    WarningSeverityID INT NOT NULL,
    Source VARCHAR(20) NOT NULL,
    EntityType VARCHAR(50) NOT NULL,
    EntityID INT NULL,
    WarningKey VARCHAR(100) NOT NULL,
    Message TEXT NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    IsDismissed TINYINT(1) NOT NULL DEFAULT 0,
    IsIntentional TINYINT(1) NOT NULL DEFAULT 0,
    FirstDetectedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    LastDetectedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    UNIQUE (ProjectID, WarningKey),
    INDEX IX_ContinuityWarnings_Scene (SceneID),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (WarningTypeID) REFERENCES WarningTypes (WarningTypeID),
    FOREIGN KEY (WarningSeverityID) REFERENCES WarningSeverities (WarningSeverityID)
) ENGINE = InnoDB;

-- ---------------------------------------------------------------------------------------------
-- Scenarios: what-if scene orders
-- ---------------------------------------------------------------------------------------------

-- A scenario covers the project's scenes, or one book's. It keeps its own chapter and place for
-- each of them, copied from the story order when it is made; the scenes change only on Apply.
CREATE TABLE IF NOT EXISTS Scenarios (
    ScenarioID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    BookID INT NULL,
    ScenarioName VARCHAR(200) NOT NULL,
    Description TEXT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    LastValidatedDate DATETIME(6) NULL,
    AppliedDate DATETIME(6) NULL,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
    INDEX IX_Scenarios_Project (ProjectID, IsArchived),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (BookID) REFERENCES Books (BookID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ScenarioScenes (
    ScenarioID INT NOT NULL,
    SceneID INT NOT NULL,
    ChapterID INT NOT NULL,
    SortOrder INT NOT NULL,
    PRIMARY KEY (ScenarioID, SceneID),
    FOREIGN KEY (ScenarioID) REFERENCES Scenarios (ScenarioID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (ChapterID) REFERENCES Chapters (ChapterID)
) ENGINE = InnoDB;

-- The findings of the scenario's last validation.
CREATE TABLE IF NOT EXISTS ScenarioWarnings (
    ScenarioWarningID INT AUTO_INCREMENT PRIMARY KEY,
    ScenarioID INT NOT NULL,
    SceneID INT NULL,
    WarningTypeID INT NOT NULL,
    WarningSeverityID INT NOT NULL,
    Message TEXT NOT NULL,
    FOREIGN KEY (ScenarioID) REFERENCES Scenarios (ScenarioID),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (WarningTypeID) REFERENCES WarningTypes (WarningTypeID),
    FOREIGN KEY (WarningSeverityID) REFERENCES WarningSeverities (WarningSeverityID)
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
    ArchivedDate DATETIME(6) NULL,
    ArchiveReason VARCHAR(500) NULL,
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
-- Writer workspace: each scene's workflow, notes, checklist and attachments, and chapter goals
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS SceneWorkflows (
    SceneID INT NOT NULL PRIMARY KEY,
    DraftStatus VARCHAR(30) NOT NULL DEFAULT 'Planned',
    EstimatedWordCount INT NULL,
    ActualWordCount INT NULL,
    DraftedDate DATE NULL,
    LastWorkedOn DATETIME NULL,
    ReadyForDraft TINYINT(1) NOT NULL DEFAULT 0,
    ReadyForRevision TINYINT(1) NOT NULL DEFAULT 0,
    ReadyForPolish TINYINT(1) NOT NULL DEFAULT 0,
    IsBlocked TINYINT(1) NOT NULL DEFAULT 0,
    BlockedReason VARCHAR(500) NULL,
    Priority TINYINT NULL,
    UpdatedDate DATETIME(6) NULL,
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS SceneNotes (
    SceneNoteID INT AUTO_INCREMENT PRIMARY KEY,
    SceneID INT NOT NULL,
    SceneNoteTypeID INT NOT NULL,
    NoteTitle VARCHAR(200) NULL,
    NoteText TEXT NOT NULL,
    SortOrder INT NULL,
    IsPinned TINYINT(1) NOT NULL DEFAULT 0,
    IsResolved TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    UpdatedDate DATETIME(6) NULL,
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (SceneNoteTypeID) REFERENCES SceneNoteTypes (SceneNoteTypeID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS SceneChecklistItems (
    SceneChecklistItemID INT AUTO_INCREMENT PRIMARY KEY,
    SceneID INT NOT NULL,
    ItemText VARCHAR(500) NOT NULL,
    IsCompleted TINYINT(1) NOT NULL DEFAULT 0,
    SortOrder INT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS SceneAttachments (
    SceneAttachmentID INT AUTO_INCREMENT PRIMARY KEY,
    SceneID INT NOT NULL,
    SceneAttachmentTypeID INT NOT NULL,
    Title VARCHAR(200) NOT NULL,
    FilePath VARCHAR(500) NULL,
    ExternalUrl VARCHAR(1000) NULL,
    Notes TEXT NULL,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (SceneID) REFERENCES Scenes (SceneID),
    FOREIGN KEY (SceneAttachmentTypeID) REFERENCES SceneAttachmentTypes (SceneAttachmentTypeID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ChapterGoals (
    ChapterID INT NOT NULL PRIMARY KEY,
    GoalSummary TEXT NULL,
    EmotionalGoal TEXT NULL,
    ReaderTakeaway TEXT NULL,
    MustInclude TEXT NULL,
    RisksOrConcerns TEXT NULL,
    UpdatedDate DATETIME(6) NULL,
    FOREIGN KEY (ChapterID) REFERENCES Chapters (ChapterID)
) ENGINE = InnoDB;

-- ---------------------------------------------------------------------------------------------
-- Timeline settings and saved views
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS ProjectTimelineSettings (
    ProjectID INT NOT NULL PRIMARY KEY,
    ShowSceneCards TINYINT(1) NOT NULL DEFAULT 1,
    ShowMetricShape TINYINT(1) NOT NULL DEFAULT 0,
    ShowPlotLines TINYINT(1) NOT NULL DEFAULT 1,
    ShowStoryAssets TINYINT(1) NOT NULL DEFAULT 0,
    ShowCharacterAppearances TINYINT(1) NOT NULL DEFAULT 0,
    ShowWarnings TINYINT(1) NOT NULL DEFAULT 1,
    UpdatedDate DATETIME(6) NULL,
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS ProjectTimelineMetricSettings (
    ProjectID INT NOT NULL,
    MetricTypeID INT NOT NULL,
    SortOrder INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ProjectID, MetricTypeID),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (MetricTypeID) REFERENCES SceneMetricTypes (MetricTypeID)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS TimelineViewPresets (
    TimelineViewPresetID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL,
    BookID INT NULL,
    PresetName VARCHAR(100) NOT NULL,
    FilterJson LONGTEXT NOT NULL,
    VisibilityJson LONGTEXT NULL,
    FocusType VARCHAR(50) NULL,
    FocusID INT NULL,
    IsArchived TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME(6) NOT NULL DEFAULT UTC_TIMESTAMP(6),
    FOREIGN KEY (ProjectID) REFERENCES Projects (ProjectID),
    FOREIGN KEY (BookID) REFERENCES Books (BookID)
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

INSERT IGNORE INTO SceneNoteTypes (TypeName, SortOrder) VALUES
    ('General', 1), ('Idea', 2), ('Research', 3), ('Revision', 4), ('Question', 5), ('Continuity', 6);

INSERT IGNORE INTO SceneAttachmentTypes (TypeName, SortOrder) VALUES
    ('Image', 1), ('Document', 2), ('Link', 3), ('Map', 4), ('Other', 5);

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

INSERT IGNORE INTO SceneDependencyTypes (TypeName, SortOrder) VALUES
    ('Must Occur Before', 1), ('Reveal Setup', 2), ('Knowledge Dependency', 3), ('Emotional Setup', 4);

INSERT IGNORE INTO WarningSeverities (SeverityName, SortOrder) VALUES
    ('High', 1), ('Medium', 2), ('Low', 3);

INSERT IGNORE INTO WarningTypes (TypeName, SortOrder) VALUES
    ('Scene Ends Before It Starts', 1), ('Scene Out Of Date Order', 2), ('Thread Event After Resolution', 3),
    ('Abrupt Relationship Change', 4), ('Scene Dependency Out Of Order', 5);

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
    UPDATE Projects p SET p.IsArchived = 1, p.ArchivedDate = UTC_TIMESTAMP(6) WHERE p.ProjectID = ProjectID;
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
    UPDATE Books b SET b.IsArchived = 1, b.ArchivedDate = UTC_TIMESTAMP(6) WHERE b.BookID = BookID;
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
    UPDATE Chapters c SET c.IsArchived = 1, c.ArchivedDate = UTC_TIMESTAMP(6) WHERE c.ChapterID = ChapterID;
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
-- A live place whose parent is archived is a root.
CREATE OR REPLACE PROCEDURE Location_ListByProject(IN ProjectID INT)
BEGIN
    WITH RECURSIVE tree AS (
        SELECT l.LocationID, 0 AS Depth, CAST(CONCAT(RPAD(l.LocationName, 200, ' '), LPAD(l.LocationID, 10, '0')) AS CHAR(10000)) AS SortPath
        FROM Locations l
        LEFT JOIN Locations p ON p.LocationID = l.ParentLocationID
        WHERE l.ProjectID = ProjectID AND l.IsArchived = 0 AND (l.ParentLocationID IS NULL OR p.IsArchived = 1)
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
    UPDATE PlotLines l SET l.IsArchived = 1, l.ArchivedDate = UTC_TIMESTAMP(6) WHERE l.PlotLineID = PlotLineID;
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
    UPDATE PlotThreads pt SET pt.IsArchived = 1, pt.ArchivedDate = UTC_TIMESTAMP(6) WHERE pt.PlotThreadID = PlotThreadID;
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

-- Only an inactive metric that no scene value uses is deleted, and taken off the timeline settings.
CREATE OR REPLACE PROCEDURE SceneMetricType_RemoveUnusedForProject(IN MetricTypeID INT, IN ProjectID INT)
BEGIN
    DECLARE v_Removable TINYINT(1);

    SELECT COUNT(*) > 0 INTO v_Removable
    FROM SceneMetricTypes m
    WHERE m.MetricTypeID = MetricTypeID AND m.ProjectID = ProjectID AND m.IsActive = 0
      AND NOT EXISTS (SELECT 1 FROM SceneMetricValues v WHERE v.MetricTypeID = m.MetricTypeID);

    IF v_Removable THEN
        DELETE t FROM ProjectTimelineMetricSettings t WHERE t.MetricTypeID = MetricTypeID;
        DELETE m FROM SceneMetricTypes m WHERE m.MetricTypeID = MetricTypeID;
    END IF;

    SELECT v_Removable;
END //

-- Scenes: the form, its purposes and metric values, order within and across chapters ------------

-- A display number without trailing zeros: 2.50 reads 2.5, 3.00 reads 3.
CREATE OR REPLACE FUNCTION DisplayNumber(Number DECIMAL(9,2)) RETURNS VARCHAR(20) DETERMINISTIC
    RETURN TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM Number)) //

CREATE OR REPLACE FUNCTION ChapterLabel(ChapterID INT) RETURNS VARCHAR(500) READS SQL DATA
    RETURN (SELECT CONCAT('Book ', b.BookNumber, ': ', b.BookTitle, ' / Chapter ', DisplayNumber(c.ChapterNumber), ': ', c.ChapterTitle)
            FROM Chapters c JOIN Books b ON b.BookID = c.BookID WHERE c.ChapterID = ChapterID) //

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

CREATE OR REPLACE PROCEDURE Scene_Get(IN SceneID INT)
BEGIN
    SELECT s.SceneID, s.ChapterID, s.SceneNumber, s.SceneTitle, s.Summary, s.TimeModeID, s.StartDateTime,
           s.EndDateTime, s.DurationAmount, s.DurationUnitID, s.RelativeTimeText, s.TimeConfidenceID,
           s.ScenePurposeNotes, s.SceneOutcomeNotes, s.RevisionStatusID, s.PrimaryLocationID, s.SortOrder
    FROM Scenes s
    WHERE s.SceneID = SceneID AND s.IsArchived = 0;
    SELECT p.ScenePurposeTypeID FROM ScenePurposes p WHERE p.SceneID = SceneID;
    SELECT v.MetricTypeID, v.Value, v.Notes FROM SceneMetricValues v WHERE v.SceneID = SceneID;
END //

-- A new scene goes after the chapter's last scene. The chapter of a saved scene changes only by a move.
CREATE OR REPLACE PROCEDURE Scene_Save(
    IN SceneID INT,
    IN ChapterID INT,
    IN SceneNumber DECIMAL(9,2),
    IN SceneTitle VARCHAR(200),
    IN Summary TEXT,
    IN TimeModeID INT,
    IN StartDateTime DATETIME,
    IN EndDateTime DATETIME,
    IN DurationAmount DECIMAL(10,2),
    IN DurationUnitID INT,
    IN RelativeTimeText VARCHAR(200),
    IN TimeConfidenceID INT,
    IN ScenePurposeNotes TEXT,
    IN SceneOutcomeNotes TEXT,
    IN RevisionStatusID INT,
    IN PrimaryLocationID INT)
BEGIN
    DECLARE v_SceneID INT DEFAULT SceneID;

    IF v_SceneID = 0 THEN
        INSERT INTO Scenes (ChapterID, SceneNumber, SortOrder, SceneTitle, Summary, TimeModeID, StartDateTime, EndDateTime,
                            DurationAmount, DurationUnitID, RelativeTimeText, TimeConfidenceID, ScenePurposeNotes,
                            SceneOutcomeNotes, RevisionStatusID, PrimaryLocationID, UpdatedDate)
        SELECT ChapterID, SceneNumber, COALESCE(MAX(s.SortOrder), 0) + 1, SceneTitle, Summary, TimeModeID, StartDateTime, EndDateTime,
               DurationAmount, DurationUnitID, RelativeTimeText, TimeConfidenceID, ScenePurposeNotes,
               SceneOutcomeNotes, RevisionStatusID, PrimaryLocationID, UTC_TIMESTAMP(6)
        FROM Scenes s
        WHERE s.ChapterID = ChapterID;
        SET v_SceneID = LAST_INSERT_ID();
    ELSE
        UPDATE Scenes s
        SET s.SceneNumber = SceneNumber, s.SceneTitle = SceneTitle, s.Summary = Summary, s.TimeModeID = TimeModeID,
            s.StartDateTime = StartDateTime, s.EndDateTime = EndDateTime, s.DurationAmount = DurationAmount,
            s.DurationUnitID = DurationUnitID, s.RelativeTimeText = RelativeTimeText, s.TimeConfidenceID = TimeConfidenceID,
            s.ScenePurposeNotes = ScenePurposeNotes, s.SceneOutcomeNotes = SceneOutcomeNotes,
            s.RevisionStatusID = RevisionStatusID, s.PrimaryLocationID = PrimaryLocationID, s.UpdatedDate = UTC_TIMESTAMP(6)
        WHERE s.SceneID = v_SceneID;
    END IF;

    SELECT v_SceneID;
END //

-- PurposeTypeIDs is a comma-separated list such as '3,5', or '' for none.
CREATE OR REPLACE PROCEDURE Scene_SavePurposes(IN SceneID INT, IN PurposeTypeIDs VARCHAR(1000))
BEGIN
    DELETE FROM ScenePurposes WHERE ScenePurposes.SceneID = SceneID;
    INSERT INTO ScenePurposes (SceneID, ScenePurposeTypeID)
    SELECT SceneID, t.ScenePurposeTypeID
    FROM ScenePurposeTypes t
    WHERE FIND_IN_SET(t.ScenePurposeTypeID, PurposeTypeIDs) > 0;
END //

-- An empty value and note remove the scene's value for the metric.
CREATE OR REPLACE PROCEDURE SceneMetric_SaveValue(IN SceneID INT, IN MetricTypeID INT, IN Value INT, IN Notes TEXT)
BEGIN
    IF Value IS NULL AND NULLIF(TRIM(Notes), '') IS NULL THEN
        DELETE FROM SceneMetricValues WHERE SceneMetricValues.SceneID = SceneID AND SceneMetricValues.MetricTypeID = MetricTypeID;
    ELSE
        INSERT INTO SceneMetricValues (SceneID, MetricTypeID, Value, Notes)
        VALUES (SceneID, MetricTypeID, Value, Notes)
        ON DUPLICATE KEY UPDATE Value = VALUES(Value), Notes = VALUES(Notes);
    END IF;
END //

CREATE OR REPLACE PROCEDURE Scene_Archive(IN SceneID INT)
BEGIN
    UPDATE Scenes s SET s.IsArchived = 1, s.ArchivedDate = UTC_TIMESTAMP(6), s.UpdatedDate = UTC_TIMESTAMP(6) WHERE s.SceneID = SceneID;
END //

-- Rewrites the SortOrder of a chapter's active scenes as 1..n in their current order, and their
-- scene numbers the same way when Renumber is set.
CREATE OR REPLACE PROCEDURE Scene_Resequence(IN ChapterID INT, IN Renumber TINYINT(1))
BEGIN
    UPDATE Scenes s
    JOIN (SELECT x.SceneID, ROW_NUMBER() OVER (ORDER BY x.SortOrder, x.SceneID) AS Position
          FROM Scenes x
          WHERE x.ChapterID = ChapterID AND x.IsArchived = 0) o ON o.SceneID = s.SceneID
    SET s.SortOrder = o.Position,
        s.SceneNumber = IF(Renumber, o.Position, s.SceneNumber);
END //

CREATE OR REPLACE PROCEDURE Scene_RenumberChapter(IN ChapterID INT)
BEGIN
    CALL Scene_Resequence(ChapterID, 1);
END //

-- Swaps the scene with its neighbour above ('Up') or below ('Down'); at the edge nothing changes.
CREATE OR REPLACE PROCEDURE Scene_Move(IN SceneID INT, IN Direction VARCHAR(10))
BEGIN
    DECLARE v_ChapterID INT;
    DECLARE v_SortOrder INT;
    DECLARE v_OtherSceneID INT;

    SELECT s.ChapterID INTO v_ChapterID FROM Scenes s WHERE s.SceneID = SceneID AND s.IsArchived = 0;
    CALL Scene_Resequence(v_ChapterID, 0);
    SELECT s.SortOrder INTO v_SortOrder FROM Scenes s WHERE s.SceneID = SceneID;
    SELECT s.SceneID INTO v_OtherSceneID
    FROM Scenes s
    WHERE s.ChapterID = v_ChapterID AND s.IsArchived = 0
      AND s.SortOrder = v_SortOrder + CASE Direction WHEN 'Up' THEN -1 WHEN 'Down' THEN 1 END;

    IF v_OtherSceneID IS NOT NULL THEN
        UPDATE Scenes s
        SET s.SortOrder = IF(s.SceneID = v_OtherSceneID, v_SortOrder, s.SortOrder + CASE Direction WHEN 'Up' THEN -1 ELSE 1 END)
        WHERE s.SceneID IN (SceneID, v_OtherSceneID);
    END IF;
END //

CREATE OR REPLACE PROCEDURE ChapterOption_ListByProject(IN ProjectID INT)
BEGIN
    SELECT c.ChapterID, ChapterLabel(c.ChapterID) AS ChapterLabel
    FROM Chapters c
    JOIN Books b ON b.BookID = c.BookID
    WHERE b.ProjectID = ProjectID AND b.IsArchived = 0 AND c.IsArchived = 0
    ORDER BY b.BookNumber, b.SortOrder, c.ChapterNumber, c.SortOrder, c.ChapterID;
END //

-- What a move to the start or end of a chapter of the same project would change: the new place,
-- the scenes pushed down, and the scene's dependencies that would then run out of order. No row
-- when the scene or the chapter is not found.
CREATE OR REPLACE PROCEDURE SceneMovePreview_Get(IN SceneID INT, IN TargetChapterID INT, IN Position VARCHAR(10))
BEGIN
    SELECT s.SceneTitle, cb.ProjectID, ChapterLabel(cc.ChapterID) AS CurrentChapterLabel, s.SceneNumber AS CurrentSceneNumber,
           tc.BookID AS TargetBookID, ChapterLabel(tc.ChapterID) AS TargetChapterLabel,
           IF(Position = 'Start', 'Start', 'End') AS Position,
           IF(Position = 'Start', 1, n.SceneCount + 1) AS NewPosition,
           IF(Position = 'Start', n.SceneCount, 0) AS ScenesShifted,
           cc.BookID <> tc.BookID AS IsCrossBook,
           (SELECT COUNT(*)
            FROM SceneDependencies d
            JOIN Scenes os ON os.SceneID = IF(d.TargetSceneID = s.SceneID, d.SourceSceneID, d.TargetSceneID) AND os.IsArchived = 0
            JOIN Chapters oc ON oc.ChapterID = os.ChapterID AND oc.IsArchived = 0
            JOIN Books ob ON ob.BookID = oc.BookID AND ob.IsArchived = 0
            WHERE d.IsArchived = 0 AND s.SceneID IN (d.SourceSceneID, d.TargetSceneID)
              AND ((ob.BookNumber, oc.ChapterNumber, oc.SortOrder, os.SortOrder)
                   > (tb.BookNumber, tc.ChapterNumber, tc.SortOrder, IF(Position = 'Start', 0, 2147483647)))
                  = (d.TargetSceneID = s.SceneID)) AS DependencyConflictCount
    FROM Scenes s
    JOIN Chapters cc ON cc.ChapterID = s.ChapterID
    JOIN Books cb ON cb.BookID = cc.BookID
    JOIN Chapters tc ON tc.ChapterID = TargetChapterID AND tc.IsArchived = 0
    JOIN Books tb ON tb.BookID = tc.BookID AND tb.ProjectID = cb.ProjectID AND tb.IsArchived = 0
    JOIN (SELECT COUNT(*) AS SceneCount FROM Scenes x
          WHERE x.ChapterID = TargetChapterID AND x.SceneID <> SceneID AND x.IsArchived = 0) n
    WHERE s.SceneID = SceneID AND s.IsArchived = 0;
END //

-- Moves the scene to the start or end of the chapter and closes the gap it leaves; with Renumber,
-- both chapters' scenes are numbered 1..n.
CREATE OR REPLACE PROCEDURE Scene_MoveToChapter(IN SceneID INT, IN TargetChapterID INT, IN Position VARCHAR(10), IN Renumber TINYINT(1))
BEGIN
    DECLARE v_SourceChapterID INT;

    SELECT s.ChapterID INTO v_SourceChapterID FROM Scenes s WHERE s.SceneID = SceneID AND s.IsArchived = 0;
    IF v_SourceChapterID IS NOT NULL AND EXISTS (SELECT 1 FROM Chapters c WHERE c.ChapterID = TargetChapterID AND c.IsArchived = 0) THEN
        UPDATE Scenes s
        SET s.ChapterID = TargetChapterID, s.SortOrder = IF(Position = 'Start', 0, 2147483647), s.UpdatedDate = UTC_TIMESTAMP(6)
        WHERE s.SceneID = SceneID;
        CALL Scene_Resequence(v_SourceChapterID, Renumber);
        CALL Scene_Resequence(TargetChapterID, Renumber);
    END IF;
END //

-- Places the scene just before or after the anchor scene, in the anchor's chapter.
CREATE OR REPLACE PROCEDURE Scene_MoveRelative(IN SceneID INT, IN AnchorSceneID INT, IN Position VARCHAR(10))
BEGIN
    DECLARE v_SourceChapterID INT;
    DECLARE v_ChapterID INT;

    SELECT s.ChapterID INTO v_SourceChapterID FROM Scenes s WHERE s.SceneID = SceneID AND s.IsArchived = 0;
    SELECT a.ChapterID INTO v_ChapterID FROM Scenes a WHERE a.SceneID = AnchorSceneID AND a.IsArchived = 0;
    IF v_SourceChapterID IS NOT NULL AND v_ChapterID IS NOT NULL AND SceneID <> AnchorSceneID THEN
        UPDATE Scenes s SET s.SortOrder = s.SortOrder * 2 WHERE s.ChapterID = v_ChapterID;
        UPDATE Scenes s
        JOIN Scenes a ON a.SceneID = AnchorSceneID
        SET s.ChapterID = v_ChapterID, s.SortOrder = a.SortOrder + IF(Position = 'Before', -1, 1), s.UpdatedDate = UTC_TIMESTAMP(6)
        WHERE s.SceneID = SceneID;
        CALL Scene_Resequence(v_SourceChapterID, 0);
        CALL Scene_Resequence(v_ChapterID, 0);
    END IF;
END //

-- Scene dependencies ---------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE SceneDependencyLookup_All()
BEGIN
    SELECT t.SceneDependencyTypeID, t.TypeName FROM SceneDependencyTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
END //

-- Active dependencies with their type and scene labels, in the story order of the scene that needs.
CREATE OR REPLACE VIEW SceneDependencyDetails AS
SELECT d.SceneDependencyID, d.ProjectID, d.SourceSceneID, d.TargetSceneID, d.SceneDependencyTypeID, t.TypeName,
       d.Description, d.IsHardDependency, so.SceneLabel AS SourceSceneLabel, ta.SceneLabel AS TargetSceneLabel,
       so.BookID AS SourceBookID, ta.BookID AS TargetBookID, ta.StoryIndex
FROM SceneDependencies d
JOIN SceneDependencyTypes t ON t.SceneDependencyTypeID = d.SceneDependencyTypeID
JOIN SceneStoryOrder so ON so.SceneID = d.SourceSceneID
JOIN SceneStoryOrder ta ON ta.SceneID = d.TargetSceneID
WHERE d.IsArchived = 0 //

CREATE OR REPLACE PROCEDURE SceneDependency_ListByScene(IN SceneID INT)
BEGIN
    SELECT d.* FROM SceneDependencyDetails d WHERE SceneID IN (d.SourceSceneID, d.TargetSceneID) ORDER BY d.StoryIndex, d.SceneDependencyID;
END //

CREATE OR REPLACE PROCEDURE SceneDependency_ListByProject(IN ProjectID INT, IN BookID INT)
BEGIN
    SELECT d.*
    FROM SceneDependencyDetails d
    WHERE d.ProjectID = ProjectID AND (BookID IS NULL OR BookID IN (d.SourceBookID, d.TargetBookID))
    ORDER BY d.StoryIndex, d.SceneDependencyID;
END //

CREATE OR REPLACE PROCEDURE SceneDependency_Counts(IN ProjectID INT, IN BookID INT)
BEGIN
    SELECT o.SceneID,
           (SELECT COUNT(*) FROM SceneDependencies d WHERE d.TargetSceneID = o.SceneID AND d.IsArchived = 0) AS DependsOnCount,
           (SELECT COUNT(*) FROM SceneDependencies d WHERE d.SourceSceneID = o.SceneID AND d.IsArchived = 0) AS DependedOnByCount
    FROM SceneStoryOrder o
    WHERE o.ProjectID = ProjectID AND (BookID IS NULL OR o.BookID = BookID)
    HAVING DependsOnCount + DependedOnByCount > 0
    ORDER BY o.StoryIndex;
END //

CREATE OR REPLACE PROCEDURE SceneDependency_Save(
    IN SceneDependencyID INT,
    IN ProjectID INT,
    IN SourceSceneID INT,
    IN TargetSceneID INT,
    IN SceneDependencyTypeID INT,
    IN Description TEXT,
    IN IsHardDependency TINYINT(1))
BEGIN
    DECLARE v_SceneDependencyID INT DEFAULT SceneDependencyID;

    IF v_SceneDependencyID = 0 THEN
        INSERT INTO SceneDependencies (ProjectID, SourceSceneID, TargetSceneID, SceneDependencyTypeID, Description, IsHardDependency)
        VALUES (ProjectID, SourceSceneID, TargetSceneID, SceneDependencyTypeID, Description, IsHardDependency);
        SET v_SceneDependencyID = LAST_INSERT_ID();
    ELSE
        UPDATE SceneDependencies d
        SET d.SourceSceneID = SourceSceneID, d.TargetSceneID = TargetSceneID, d.SceneDependencyTypeID = SceneDependencyTypeID,
            d.Description = Description, d.IsHardDependency = IsHardDependency
        WHERE d.SceneDependencyID = v_SceneDependencyID;
    END IF;

    SELECT v_SceneDependencyID;
END //

CREATE OR REPLACE PROCEDURE SceneDependency_Archive(IN SceneDependencyID INT)
BEGIN
    UPDATE SceneDependencies d SET d.IsArchived = 1 WHERE d.SceneDependencyID = SceneDependencyID;
END //

-- Continuity warnings ---------------------------------------------------------------------------

CREATE OR REPLACE PROCEDURE WarningLookup_All()
BEGIN
    SELECT t.WarningTypeID, t.TypeName FROM WarningTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
    SELECT v.WarningSeverityID, v.SeverityName FROM WarningSeverities v WHERE v.IsActive = 1 ORDER BY v.SortOrder;
END //

-- Starts an empty list of findings for one check, which ContinuityWarning_Merge then stores.
CREATE OR REPLACE PROCEDURE ContinuityFinding_Begin()
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE ContinuityFindings (
        WarningKey VARCHAR(100) NOT NULL PRIMARY KEY,
        TypeName VARCHAR(100) NOT NULL,
        SeverityName VARCHAR(100) NOT NULL,
        BookID INT NULL,
        SceneID INT NULL,
        EntityType VARCHAR(50) NOT NULL,
        EntityID INT NULL,
        Message TEXT NOT NULL);
END //

-- Stores one check's findings for its scope: a finding already stored is refreshed and keeps its
-- dismissed and intentional flags, a new one is added, and the check's stored findings in the
-- scope that were not found again are retired.
CREATE OR REPLACE PROCEDURE ContinuityWarning_Merge(
    IN ScopeProjectID INT, IN ScopeBookID INT, IN ScopeSceneID INT, IN CheckSource VARCHAR(20),
    OUT NewCount INT, OUT ResolvedCount INT)
BEGIN
    SELECT COUNT(*) INTO NewCount
    FROM ContinuityFindings f
    WHERE NOT EXISTS (SELECT 1 FROM ContinuityWarnings w
                      WHERE w.ProjectID = ScopeProjectID AND w.WarningKey = f.WarningKey AND w.IsActive = 1);

    UPDATE ContinuityWarnings w
    SET w.IsActive = 0
    WHERE w.ProjectID = ScopeProjectID AND w.Source = CheckSource AND w.IsActive = 1
      AND (ScopeBookID IS NULL OR w.BookID = ScopeBookID)
      AND (ScopeSceneID IS NULL OR w.SceneID = ScopeSceneID)
      AND w.WarningKey NOT IN (SELECT f.WarningKey FROM ContinuityFindings f);
    SET ResolvedCount = ROW_COUNT();

    INSERT INTO ContinuityWarnings (ProjectID, BookID, SceneID, WarningTypeID, WarningSeverityID, Source, EntityType,
                                    EntityID, WarningKey, Message)
    SELECT ScopeProjectID, f.BookID, f.SceneID, t.WarningTypeID, v.WarningSeverityID, CheckSource, f.EntityType,
           f.EntityID, f.WarningKey, f.Message
    FROM ContinuityFindings f
    JOIN WarningTypes t ON t.TypeName = f.TypeName
    JOIN WarningSeverities v ON v.SeverityName = f.SeverityName
    ON DUPLICATE KEY UPDATE BookID = VALUES(BookID), SceneID = VALUES(SceneID), WarningSeverityID = VALUES(WarningSeverityID),
                            Message = VALUES(Message), IsActive = 1, LastDetectedDate = UTC_TIMESTAMP(6);
END //

-- The validation rules over the scenes in scope (a project, one of its books, or one scene),
-- recorded as a validation run, with one summary row.
CREATE OR REPLACE PROCEDURE ContinuityValidation_Run(IN ScopeProjectID INT, IN ScopeBookID INT, IN ScopeSceneID INT, IN Reason VARCHAR(50))
BEGIN
    DECLARE v_RunID INT;
    DECLARE v_Count INT;
    DECLARE v_New INT;
    DECLARE v_Resolved INT;

    INSERT INTO ContinuityValidationRuns (ProjectID, BookID, SceneID, RunReason) VALUES (ScopeProjectID, ScopeBookID, ScopeSceneID, Reason);
    SET v_RunID = LAST_INSERT_ID();
    CALL ContinuityFinding_Begin();

    INSERT INTO ContinuityFindings (WarningKey, TypeName, SeverityName, BookID, SceneID, EntityType, EntityID, Message)
    SELECT CONCAT('SceneEndsBeforeStart:', s.SceneID), 'Scene Ends Before It Starts', 'High', o.BookID, s.SceneID, 'Scene', s.SceneID,
           CONCAT('Scene "', o.SceneLabel, '" ends (', s.EndDateTime, ') before it starts (', s.StartDateTime, ').')
    FROM SceneStoryOrder o
    JOIN Scenes s ON s.SceneID = o.SceneID
    WHERE o.ProjectID = ScopeProjectID AND (ScopeBookID IS NULL OR o.BookID = ScopeBookID) AND (ScopeSceneID IS NULL OR o.SceneID = ScopeSceneID)
      AND s.EndDateTime < s.StartDateTime;

    INSERT INTO ContinuityFindings (WarningKey, TypeName, SeverityName, BookID, SceneID, EntityType, EntityID, Message)
    SELECT CONCAT('SceneDateOrder:', d.SceneID), 'Scene Out Of Date Order', 'Medium', d.BookID, d.SceneID, 'Scene', d.SceneID,
           CONCAT('Scene "', d.SceneLabel, '" starts (', d.StartDateTime, ') before the previous dated scene "', d.PreviousLabel,
                  '" (', d.PreviousStart, '). If it is a flashback, mark this warning intentional.')
    FROM (SELECT o.SceneID, o.BookID, o.SceneLabel, s.StartDateTime,
                 LAG(s.StartDateTime) OVER (PARTITION BY o.BookID ORDER BY o.StoryIndex) AS PreviousStart,
                 LAG(o.SceneLabel) OVER (PARTITION BY o.BookID ORDER BY o.StoryIndex) AS PreviousLabel
          FROM SceneStoryOrder o
          JOIN Scenes s ON s.SceneID = o.SceneID
          JOIN TimeModes m ON m.TimeModeID = s.TimeModeID
          WHERE o.ProjectID = ScopeProjectID AND m.TimeModeName = 'Exact' AND s.StartDateTime IS NOT NULL) d
    WHERE d.StartDateTime < d.PreviousStart
      AND (ScopeBookID IS NULL OR d.BookID = ScopeBookID) AND (ScopeSceneID IS NULL OR d.SceneID = ScopeSceneID);

    INSERT INTO ContinuityFindings (WarningKey, TypeName, SeverityName, BookID, SceneID, EntityType, EntityID, Message)
    SELECT CONCAT('ThreadEventAfterResolution:', e.ThreadEventID), 'Thread Event After Resolution', 'Medium', o.BookID, o.SceneID,
           'ThreadEvent', e.ThreadEventID,
           CONCAT('Scene "', o.SceneLabel, '" has the event "', e.EventTitle, '" of the thread "', t.ThreadTitle,
                  '", which was already resolved in "', r.SceneLabel, '".')
    FROM ThreadEvents e
    JOIN PlotThreads t ON t.PlotThreadID = e.PlotThreadID AND t.IsArchived = 0
    JOIN PlotLines l ON l.PlotLineID = t.PlotLineID AND l.IsArchived = 0
    JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
    JOIN SceneStoryOrder r ON r.SceneID = t.ActualResolutionSceneID
    WHERE o.ProjectID = ScopeProjectID AND (ScopeBookID IS NULL OR o.BookID = ScopeBookID) AND (ScopeSceneID IS NULL OR o.SceneID = ScopeSceneID)
      AND o.StoryIndex > r.StoryIndex;

    SELECT COUNT(*) INTO v_Count FROM ContinuityFindings;
    CALL ContinuityWarning_Merge(ScopeProjectID, ScopeBookID, ScopeSceneID, 'Validation', v_New, v_Resolved);
    UPDATE ContinuityValidationRuns r
    SET r.CompletedDate = UTC_TIMESTAMP(6), r.WarningCount = v_Count, r.NewWarningCount = v_New, r.ResolvedWarningCount = v_Resolved
    WHERE r.ValidationRunID = v_RunID;

    SELECT v_RunID AS ValidationRunID, v_Count AS WarningCount, v_New AS NewWarningCount, v_Resolved AS ResolvedWarningCount;
END //

CREATE OR REPLACE PROCEDURE ContinuityValidation_ValidateProject(IN ProjectID INT, IN RunReason VARCHAR(50))
BEGIN
    CALL ContinuityValidation_Run(ProjectID, NULL, NULL, RunReason);
END //

CREATE OR REPLACE PROCEDURE ContinuityValidation_ValidateBook(IN BookID INT, IN RunReason VARCHAR(50))
BEGIN
    CALL ContinuityValidation_Run((SELECT b.ProjectID FROM Books b WHERE b.BookID = BookID), BookID, NULL, RunReason);
END //

CREATE OR REPLACE PROCEDURE ContinuityValidation_ValidateScene(IN SceneID INT, IN RunReason VARCHAR(50))
BEGIN
    CALL ContinuityValidation_Run((SELECT o.ProjectID FROM SceneStoryOrder o WHERE o.SceneID = SceneID),
                                  (SELECT o.BookID FROM SceneStoryOrder o WHERE o.SceneID = SceneID), SceneID, RunReason);
END //

-- Advisory dynamics findings: consecutive events of one relationship, in story order, whose
-- intensity jumps by 5 or more. The finding belongs to the scene of the later event.
CREATE OR REPLACE PROCEDURE Dynamics_RunContinuityChecks(IN ProjectId INT, IN BookId INT, IN SceneId INT)
BEGIN
    DECLARE v_New INT;
    DECLARE v_Resolved INT;

    CALL ContinuityFinding_Begin();
    INSERT INTO ContinuityFindings (WarningKey, TypeName, SeverityName, BookID, SceneID, EntityType, EntityID, Message)
    SELECT CONCAT('RelationshipIntensityJump:', j.RelationshipEventID), 'Abrupt Relationship Change', 'Low', j.BookID, j.SceneID,
           'Relationship', j.CharacterRelationshipID,
           CONCAT('Scene "', j.SceneLabel, '": the relationship between ', a.CharacterName, ' and ', b.CharacterName,
                  ' jumps in intensity from ', j.PreviousIntensity, ' to ', j.Intensity, '.')
    FROM (SELECT e.RelationshipEventID, e.CharacterRelationshipID, e.Intensity, o.SceneID, o.BookID, o.SceneLabel,
                 LAG(e.Intensity) OVER (PARTITION BY e.CharacterRelationshipID ORDER BY o.StoryIndex, e.RelationshipEventID) AS PreviousIntensity
          FROM RelationshipEvents e
          JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
          WHERE o.ProjectID = ProjectId AND e.Intensity IS NOT NULL) j
    JOIN CharacterRelationships r ON r.CharacterRelationshipID = j.CharacterRelationshipID AND r.IsArchived = 0
    JOIN Characters a ON a.CharacterID = r.CharacterAID
    JOIN Characters b ON b.CharacterID = r.CharacterBID
    WHERE ABS(j.Intensity - j.PreviousIntensity) >= 5
      AND (BookId IS NULL OR j.BookID = BookId) AND (SceneId IS NULL OR j.SceneID = SceneId);
    CALL ContinuityWarning_Merge(ProjectId, BookId, SceneId, 'Dynamics', v_New, v_Resolved);
END //

-- A dependency whose required scene now comes after the scene that needs it: high when the
-- dependency is hard, medium otherwise. The finding belongs to the scene that needs.
CREATE OR REPLACE PROCEDURE SceneDependency_FinaliseWarnings(IN ProjectID INT, IN BookID INT)
BEGIN
    DECLARE v_New INT;
    DECLARE v_Resolved INT;

    CALL ContinuityFinding_Begin();
    INSERT INTO ContinuityFindings (WarningKey, TypeName, SeverityName, BookID, SceneID, EntityType, EntityID, Message)
    SELECT CONCAT('SceneDependencyOrder:', d.SceneDependencyID), 'Scene Dependency Out Of Order', IF(d.IsHardDependency, 'High', 'Medium'),
           d.TargetBookID, d.TargetSceneID, 'SceneDependency', d.SceneDependencyID,
           CONCAT('Scene "', d.TargetSceneLabel, '" needs "', d.SourceSceneLabel, '" (', d.TypeName, '), which now comes after it.')
    FROM SceneDependencyDetails d
    JOIN SceneStoryOrder so ON so.SceneID = d.SourceSceneID
    WHERE d.ProjectID = ProjectID AND (BookID IS NULL OR d.TargetBookID = BookID) AND so.StoryIndex > d.StoryIndex;
    CALL ContinuityWarning_Merge(ProjectID, BookID, NULL, 'Dependency', v_New, v_Resolved);
END //

-- Current warnings; dismissed and intentional ones only when asked for. A NULL filter is no filter.
CREATE OR REPLACE PROCEDURE ContinuityWarning_List(
    IN ProjectID INT,
    IN BookID INT,
    IN SceneID INT,
    IN WarningTypeID INT,
    IN WarningSeverityID INT,
    IN EntityType VARCHAR(50),
    IN IncludeDismissed TINYINT(1),
    IN IncludeIntentional TINYINT(1))
BEGIN
    SELECT w.ContinuityWarningID, w.SceneID, t.TypeName AS WarningTypeName, v.SeverityName, w.EntityType, w.Message,
           w.IsDismissed, w.IsIntentional, o.SceneLabel
    FROM ContinuityWarnings w
    JOIN WarningTypes t ON t.WarningTypeID = w.WarningTypeID
    JOIN WarningSeverities v ON v.WarningSeverityID = w.WarningSeverityID
    LEFT JOIN SceneStoryOrder o ON o.SceneID = w.SceneID
    WHERE w.ProjectID = ProjectID AND w.IsActive = 1
      AND (BookID IS NULL OR w.BookID = BookID)
      AND (SceneID IS NULL OR w.SceneID = SceneID)
      AND (WarningTypeID IS NULL OR w.WarningTypeID = WarningTypeID)
      AND (WarningSeverityID IS NULL OR w.WarningSeverityID = WarningSeverityID)
      AND (EntityType IS NULL OR w.EntityType = EntityType)
      AND (IncludeDismissed = 1 OR w.IsDismissed = 0)
      AND (IncludeIntentional = 1 OR w.IsIntentional = 0)
    ORDER BY v.SortOrder, o.StoryIndex, w.ContinuityWarningID;
END //

-- The scene's open warnings: neither dismissed nor intentional.
CREATE OR REPLACE PROCEDURE ContinuityWarning_ListByScene(IN SceneID INT)
BEGIN
    CALL ContinuityWarning_List((SELECT s.ProjectID FROM SceneStoryOrder s WHERE s.SceneID = SceneID), NULL, SceneID, NULL, NULL, NULL, 0, 0);
END //

CREATE OR REPLACE PROCEDURE ContinuityWarning_SceneCounts(IN ProjectID INT, IN BookID INT)
BEGIN
    SELECT w.SceneID, COUNT(*) AS WarningCount
    FROM ContinuityWarnings w
    WHERE w.ProjectID = ProjectID AND (BookID IS NULL OR w.BookID = BookID) AND w.SceneID IS NOT NULL
      AND w.IsActive = 1 AND w.IsDismissed = 0 AND w.IsIntentional = 0
    GROUP BY w.SceneID;
END //

CREATE OR REPLACE PROCEDURE ContinuityWarning_Dismiss(IN ContinuityWarningID INT)
BEGIN
    UPDATE ContinuityWarnings w SET w.IsDismissed = 1 WHERE w.ContinuityWarningID = ContinuityWarningID;
END //

CREATE OR REPLACE PROCEDURE ContinuityWarning_MarkIntentional(IN ContinuityWarningID INT)
BEGIN
    UPDATE ContinuityWarnings w SET w.IsIntentional = 1 WHERE w.ContinuityWarningID = ContinuityWarningID;
END //

CREATE OR REPLACE PROCEDURE ContinuityWarning_Restore(IN ContinuityWarningID INT)
BEGIN
    UPDATE ContinuityWarnings w SET w.IsDismissed = 0, w.IsIntentional = 0 WHERE w.ContinuityWarningID = ContinuityWarningID;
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
    UPDATE StoryAssets a SET a.IsArchived = 1, a.ArchivedDate = UTC_TIMESTAMP(6) WHERE a.StoryAssetID = storyAssetId;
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

-- A custody event's custodians and their roles in one line.
CREATE OR REPLACE FUNCTION CustodianNames(AssetCustodyEventID INT) RETURNS TEXT READS SQL DATA
    RETURN (SELECT GROUP_CONCAT(CONCAT(COALESCE(ch.CharacterName, cu.CustodianName), ' (', r.RoleName, ')')
                                ORDER BY cu.AssetCustodyEventCustodianID SEPARATOR ', ')
            FROM AssetCustodyEventCustodians cu
            JOIN CustodyRoles r ON r.CustodyRoleID = cu.CustodyRoleID
            LEFT JOIN Characters ch ON ch.CharacterID = cu.CharacterID
            WHERE cu.AssetCustodyEventID = AssetCustodyEventID) //

-- Custody events in story order, each with its custodians and their roles in one line.
CREATE OR REPLACE PROCEDURE AssetCustodyEvent_ListByAsset(IN storyAssetId INT)
BEGIN
    SELECT e.AssetCustodyEventID, e.StoryAssetID, e.SceneID, s.SceneTitle, e.AssetCustodyEventTypeID, e.Description,
           CustodianNames(e.AssetCustodyEventID) AS CustodianNames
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
    UPDATE Locations l SET l.IsArchived = 1, l.ArchivedDate = UTC_TIMESTAMP(6) WHERE l.LocationID = LocationID;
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

-- ---------------------------------------------------------------------------------------------
-- Scenarios: what-if scene orders, kept in ScenarioScenes until Apply
-- ---------------------------------------------------------------------------------------------

-- The active books of each scenario: the project's, or only the scenario's book.
CREATE OR REPLACE VIEW ScenarioBooks AS
SELECT sc.ScenarioID, b.BookID, b.ProjectID, b.BookTitle, b.BookNumber, b.Description, b.SortOrder
FROM Scenarios sc
JOIN Books b ON b.ProjectID = sc.ProjectID AND (sc.BookID IS NULL OR b.BookID = sc.BookID)
WHERE b.IsArchived = 0 //

-- The active scenes of each scenario in the scenario's order, with their chapter and place in the
-- scenario beside their chapter and place in the real order.
CREATE OR REPLACE VIEW ScenarioSceneOrder AS
SELECT x.ScenarioID, x.SceneID, x.ChapterID, s.SceneTitle,
       ROW_NUMBER() OVER (PARTITION BY x.ScenarioID
                          ORDER BY b.BookNumber, b.SortOrder, c.ChapterNumber, c.SortOrder, x.SortOrder, x.SceneID) AS StoryIndex,
       ROW_NUMBER() OVER (PARTITION BY x.ScenarioID, x.ChapterID ORDER BY x.SortOrder, x.SceneID) AS ScenarioPlace,
       s.ChapterID AS MainChapterID,
       ROW_NUMBER() OVER (PARTITION BY x.ScenarioID, s.ChapterID ORDER BY s.SortOrder, s.SceneID) AS MainPlace,
       CONCAT(b.BookTitle, ' / Ch ', DisplayNumber(c.ChapterNumber), ': ', s.SceneTitle) AS SceneLabel
FROM ScenarioScenes x
JOIN Scenes s ON s.SceneID = x.SceneID AND s.IsArchived = 0
JOIN Chapters c ON c.ChapterID = x.ChapterID AND c.IsArchived = 0
JOIN Books b ON b.BookID = c.BookID AND b.IsArchived = 0 //

CREATE OR REPLACE VIEW ScenarioSummary AS
SELECT sc.ScenarioID, sc.ProjectID, b.BookTitle, sc.ScenarioName, sc.Description, sc.CreatedDate,
       sc.LastValidatedDate, sc.AppliedDate,
       (SELECT COUNT(*) FROM ScenarioWarnings w WHERE w.ScenarioID = sc.ScenarioID) AS WarningCount
FROM Scenarios sc
LEFT JOIN Books b ON b.BookID = sc.BookID
WHERE sc.IsArchived = 0 //

CREATE OR REPLACE PROCEDURE Scenario_List(IN ProjectID INT)
BEGIN
    SELECT v.* FROM ScenarioSummary v WHERE v.ProjectID = ProjectID ORDER BY v.CreatedDate DESC, v.ScenarioID DESC;
END //

CREATE OR REPLACE PROCEDURE Scenario_Get(IN ScenarioID INT)
BEGIN
    SELECT v.* FROM ScenarioSummary v WHERE v.ScenarioID = ScenarioID;
END //

-- The scenario starts as a copy of the story order of its active scenes.
CREATE OR REPLACE PROCEDURE Scenario_Create(IN ProjectID INT, IN BookID INT, IN ScenarioName VARCHAR(200), IN Description TEXT)
BEGIN
    DECLARE v_ScenarioID INT;

    INSERT INTO Scenarios (ProjectID, BookID, ScenarioName, Description) VALUES (ProjectID, BookID, ScenarioName, Description);
    SET v_ScenarioID = LAST_INSERT_ID();
    INSERT INTO ScenarioScenes (ScenarioID, SceneID, ChapterID, SortOrder)
    SELECT v_ScenarioID, o.SceneID, o.ChapterID, ROW_NUMBER() OVER (PARTITION BY o.ChapterID ORDER BY o.StoryIndex)
    FROM SceneStoryOrder o
    WHERE o.ProjectID = ProjectID AND (BookID IS NULL OR o.BookID = BookID);

    SELECT v_ScenarioID;
END //

CREATE OR REPLACE PROCEDURE ScenarioWarning_List(IN ScenarioID INT)
BEGIN
    SELECT t.TypeName AS WarningTypeName, v.SeverityName, w.Message
    FROM ScenarioWarnings w
    JOIN WarningTypes t ON t.WarningTypeID = w.WarningTypeID
    JOIN WarningSeverities v ON v.WarningSeverityID = w.WarningSeverityID
    WHERE w.ScenarioID = ScenarioID
    ORDER BY v.SortOrder, w.ScenarioWarningID;
END //

-- The scenario's books and chapters, its scenes in the scenario's order, and its findings. The
-- chapter numbers come back as DOUBLE so that a label shows 3, not 3.00.
CREATE OR REPLACE PROCEDURE Scenario_Timeline(IN ScenarioID INT)
BEGIN
    SELECT b.* FROM ScenarioBooks b WHERE b.ScenarioID = ScenarioID ORDER BY b.BookNumber, b.SortOrder, b.BookID;
    SELECT c.ChapterID, c.BookID, CAST(c.ChapterNumber AS DOUBLE) AS ChapterNumber, c.ChapterTitle, c.Summary, c.RevisionStatusID, c.SortOrder
    FROM ScenarioBooks b
    JOIN Chapters c ON c.BookID = b.BookID AND c.IsArchived = 0
    WHERE b.ScenarioID = ScenarioID
    ORDER BY b.BookNumber, b.SortOrder, c.ChapterNumber, c.SortOrder, c.ChapterID;
    SELECT o.SceneID, o.ChapterID, o.SceneTitle FROM ScenarioSceneOrder o WHERE o.ScenarioID = ScenarioID ORDER BY o.StoryIndex;
    CALL ScenarioWarning_List(ScenarioID);
END //

-- Numbers the scenario's scenes in one chapter 1..n in their scenario order.
CREATE OR REPLACE PROCEDURE ScenarioScene_Resequence(IN ScenarioID INT, IN ChapterID INT)
BEGIN
    UPDATE ScenarioScenes x
    JOIN (SELECT y.SceneID, ROW_NUMBER() OVER (ORDER BY y.SortOrder, y.SceneID) AS Position
          FROM ScenarioScenes y
          WHERE y.ScenarioID = ScenarioID AND y.ChapterID = ChapterID) o ON o.SceneID = x.SceneID
    SET x.SortOrder = o.Position
    WHERE x.ScenarioID = ScenarioID;
END //

-- Moves a scene inside the scenario only: just before or after the anchor scene, in the anchor's
-- chapter, when an anchor is given; else to the start or end of the target chapter, which must be
-- one of the scenario's. Anything else changes nothing.
CREATE OR REPLACE PROCEDURE Scenario_MoveScene(IN ScenarioID INT, IN SceneID INT, IN AnchorSceneID INT, IN TargetChapterID INT, IN Position VARCHAR(10))
BEGIN
    DECLARE v_SourceChapterID INT;
    DECLARE v_ChapterID INT;
    DECLARE v_SortOrder INT;

    SET v_SourceChapterID = (SELECT x.ChapterID FROM ScenarioScenes x WHERE x.ScenarioID = ScenarioID AND x.SceneID = SceneID);
    IF AnchorSceneID IS NOT NULL THEN
        SELECT a.ChapterID, a.SortOrder * 2 + IF(Position = 'Before', -1, 1) INTO v_ChapterID, v_SortOrder
        FROM ScenarioScenes a
        WHERE a.ScenarioID = ScenarioID AND a.SceneID = AnchorSceneID AND a.SceneID <> SceneID;
    ELSE
        SELECT c.ChapterID, IF(Position = 'Start', 0, 2147483647) INTO v_ChapterID, v_SortOrder
        FROM ScenarioBooks b
        JOIN Chapters c ON c.BookID = b.BookID AND c.IsArchived = 0
        WHERE b.ScenarioID = ScenarioID AND c.ChapterID = TargetChapterID;
    END IF;

    IF v_SourceChapterID IS NOT NULL AND v_ChapterID IS NOT NULL THEN
        UPDATE ScenarioScenes x SET x.SortOrder = x.SortOrder * 2 WHERE x.ScenarioID = ScenarioID AND x.ChapterID = v_ChapterID;
        UPDATE ScenarioScenes x SET x.ChapterID = v_ChapterID, x.SortOrder = v_SortOrder WHERE x.ScenarioID = ScenarioID AND x.SceneID = SceneID;
        CALL ScenarioScene_Resequence(ScenarioID, v_SourceChapterID);
        CALL ScenarioScene_Resequence(ScenarioID, v_ChapterID);
    END IF;
END //

-- Replaces the scenario's findings with its dependencies whose needed scene the scenario places
-- after the scene that needs it (high when the dependency is hard), and returns their number.
CREATE OR REPLACE PROCEDURE Scenario_Validate(IN ScenarioID INT)
BEGIN
    DELETE w FROM ScenarioWarnings w WHERE w.ScenarioID = ScenarioID;
    INSERT INTO ScenarioWarnings (ScenarioID, SceneID, WarningTypeID, WarningSeverityID, Message)
    SELECT ScenarioID, ta.SceneID, t.WarningTypeID, v.WarningSeverityID,
           CONCAT('Scene "', ta.SceneLabel, '" needs "', so.SceneLabel, '" (', d.TypeName, '), which the scenario places after it.')
    FROM SceneDependencyDetails d
    JOIN ScenarioSceneOrder so ON so.ScenarioID = ScenarioID AND so.SceneID = d.SourceSceneID
    JOIN ScenarioSceneOrder ta ON ta.ScenarioID = ScenarioID AND ta.SceneID = d.TargetSceneID
    JOIN WarningTypes t ON t.TypeName = 'Scene Dependency Out Of Order'
    JOIN WarningSeverities v ON v.SeverityName = IF(d.IsHardDependency, 'High', 'Medium')
    WHERE so.StoryIndex > ta.StoryIndex
    ORDER BY ta.StoryIndex;
    UPDATE Scenarios sc SET sc.LastValidatedDate = UTC_TIMESTAMP(6) WHERE sc.ScenarioID = ScenarioID;

    SELECT COUNT(*) FROM ScenarioWarnings w WHERE w.ScenarioID = ScenarioID;
END //

-- The scenes whose chapter or place the scenario changes, then the scenario's findings.
CREATE OR REPLACE PROCEDURE Scenario_Compare(IN ScenarioID INT)
BEGIN
    SELECT o.SceneID, o.SceneTitle,
           CONCAT(ChapterLabel(o.MainChapterID), ', place ', o.MainPlace) AS MainPosition,
           CONCAT(ChapterLabel(o.ChapterID), ', place ', o.ScenarioPlace) AS ScenarioPosition
    FROM ScenarioSceneOrder o
    WHERE o.ScenarioID = ScenarioID AND (o.ChapterID <> o.MainChapterID OR o.ScenarioPlace <> o.MainPlace)
    ORDER BY o.StoryIndex;
    CALL ScenarioWarning_List(ScenarioID);
END //

-- In one transaction, gives the scenes of every chapter the scenario changes their scenario
-- chapter and place, and numbers those chapters' scenes 1..n.
CREATE OR REPLACE PROCEDURE Scenario_ApplyToMain(IN ScenarioID INT)
BEGIN
    DECLARE v_ChapterID INT;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;

    CREATE OR REPLACE TEMPORARY TABLE ScenarioChangedChapters (ChapterID INT PRIMARY KEY)
    SELECT o.ChapterID FROM ScenarioSceneOrder o
    WHERE o.ScenarioID = ScenarioID AND (o.ChapterID <> o.MainChapterID OR o.ScenarioPlace <> o.MainPlace)
    UNION
    SELECT o.MainChapterID FROM ScenarioSceneOrder o
    WHERE o.ScenarioID = ScenarioID AND (o.ChapterID <> o.MainChapterID OR o.ScenarioPlace <> o.MainPlace);

    START TRANSACTION;
    UPDATE Scenes s
    JOIN ScenarioScenes x ON x.SceneID = s.SceneID AND x.ScenarioID = ScenarioID
    JOIN ScenarioChangedChapters c ON c.ChapterID = x.ChapterID
    SET s.ChapterID = x.ChapterID, s.SortOrder = x.SortOrder, s.UpdatedDate = UTC_TIMESTAMP(6)
    WHERE s.IsArchived = 0;
    SET v_ChapterID = (SELECT MIN(c.ChapterID) FROM ScenarioChangedChapters c);
    WHILE v_ChapterID IS NOT NULL DO
        CALL Scene_Resequence(v_ChapterID, 1);
        SET v_ChapterID = (SELECT MIN(c.ChapterID) FROM ScenarioChangedChapters c WHERE c.ChapterID > v_ChapterID);
    END WHILE;
    UPDATE Scenarios sc SET sc.AppliedDate = UTC_TIMESTAMP(6) WHERE sc.ScenarioID = ScenarioID;
    COMMIT;
END //

CREATE OR REPLACE PROCEDURE Scenario_Archive(IN ScenarioID INT)
BEGIN
    CALL Archive_Entity('Scenario', ScenarioID, NULL);
END //

-- ---------------------------------------------------------------------------------------------
-- Archived items: the 11 kinds of item that are archived, restored and deleted forever by type
-- ---------------------------------------------------------------------------------------------

-- Every item of the 11 kinds, archived or not, into the temporary table ArchiveItems: its project,
-- its name (which Delete forever asks for), where it sits, and the item it belongs to (a scene to
-- its chapter, a chapter to its book, a thread to its plot line, a location to its parent, the
-- rest to their project). A NULL filter is no filter.
CREATE OR REPLACE PROCEDURE ArchiveItem_Collect(IN ProjectID INT, IN EntityType VARCHAR(50), IN EntityID INT)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE ArchiveItems
    SELECT i.*, p.ProjectName
    FROM (
        SELECT 'Project' AS EntityType, x.ProjectID AS EntityID, x.ProjectID, x.ProjectName AS DisplayName,
               CAST(NULL AS CHAR(500)) AS ParentLabel, CAST(NULL AS CHAR(50)) AS ParentType, CAST(NULL AS INT) AS ParentID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM Projects x
        UNION ALL SELECT 'Book', x.BookID, x.ProjectID, x.BookTitle, CONCAT('Book ', x.BookNumber), 'Project', x.ProjectID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM Books x
        UNION ALL SELECT 'Chapter', x.ChapterID, b.ProjectID, x.ChapterTitle, CONCAT('Book ', b.BookNumber, ': ', b.BookTitle), 'Book', x.BookID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM Chapters x JOIN Books b ON b.BookID = x.BookID
        UNION ALL SELECT 'Scene', x.SceneID, b.ProjectID, x.SceneTitle, ChapterLabel(x.ChapterID), 'Chapter', x.ChapterID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM Scenes x JOIN Chapters c ON c.ChapterID = x.ChapterID JOIN Books b ON b.BookID = c.BookID
        UNION ALL SELECT 'PlotLine', x.PlotLineID, x.ProjectID, x.PlotLineName, NULL, 'Project', x.ProjectID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM PlotLines x
        UNION ALL SELECT 'PlotThread', x.PlotThreadID, l.ProjectID, x.ThreadTitle, l.PlotLineName, 'PlotLine', x.PlotLineID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM PlotThreads x JOIN PlotLines l ON l.PlotLineID = x.PlotLineID
        UNION ALL SELECT 'StoryAsset', x.StoryAssetID, x.ProjectID, x.AssetName, NULL, 'Project', x.ProjectID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM StoryAssets x
        UNION ALL SELECT 'Character', x.CharacterID, x.ProjectID, x.CharacterName, NULL, 'Project', x.ProjectID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM Characters x
        UNION ALL SELECT 'Location', x.LocationID, x.ProjectID, x.LocationName, pl.LocationName,
               IF(x.ParentLocationID IS NULL, 'Project', 'Location'), COALESCE(x.ParentLocationID, x.ProjectID),
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM Locations x LEFT JOIN Locations pl ON pl.LocationID = x.ParentLocationID
        UNION ALL SELECT 'Scenario', x.ScenarioID, x.ProjectID, x.ScenarioName, NULL, 'Project', x.ProjectID,
               x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM Scenarios x
        UNION ALL SELECT 'Relationship', x.CharacterRelationshipID, x.ProjectID, CONCAT(a.CharacterName, ' and ', b.CharacterName),
               t.TypeName, 'Project', x.ProjectID, x.IsArchived, x.ArchivedDate, x.ArchiveReason
        FROM CharacterRelationships x
        JOIN Characters a ON a.CharacterID = x.CharacterAID
        JOIN Characters b ON b.CharacterID = x.CharacterBID
        JOIN RelationshipTypes t ON t.RelationshipTypeID = x.RelationshipTypeID
    ) i
    JOIN Projects p ON p.ProjectID = i.ProjectID
    WHERE (ProjectID IS NULL OR i.ProjectID = ProjectID)
      AND (EntityType IS NULL OR i.EntityType = EntityType)
      AND (EntityID IS NULL OR i.EntityID = EntityID);
END //

-- Archives one item (Archived = 1, with the date and the reason) or restores it (Archived = 0).
-- An unknown type is an error.
CREATE OR REPLACE PROCEDURE ArchiveItem_SetArchived(IN EntityType VARCHAR(50), IN EntityID INT, IN Archived TINYINT(1), IN Reason VARCHAR(500))
BEGIN
    DECLARE v_Date DATETIME(6) DEFAULT IF(Archived, UTC_TIMESTAMP(6), NULL);
    DECLARE v_Reason VARCHAR(500) DEFAULT IF(Archived, NULLIF(TRIM(Reason), ''), NULL);

    CASE EntityType
        WHEN 'Project' THEN UPDATE Projects x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.ProjectID = EntityID;
        WHEN 'Book' THEN UPDATE Books x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.BookID = EntityID;
        WHEN 'Chapter' THEN UPDATE Chapters x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.ChapterID = EntityID;
        WHEN 'Scene' THEN UPDATE Scenes x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.SceneID = EntityID;
        WHEN 'PlotLine' THEN UPDATE PlotLines x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.PlotLineID = EntityID;
        WHEN 'PlotThread' THEN UPDATE PlotThreads x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.PlotThreadID = EntityID;
        WHEN 'StoryAsset' THEN UPDATE StoryAssets x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.StoryAssetID = EntityID;
        WHEN 'Character' THEN UPDATE Characters x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.CharacterID = EntityID;
        WHEN 'Location' THEN UPDATE Locations x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.LocationID = EntityID;
        WHEN 'Scenario' THEN UPDATE Scenarios x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.ScenarioID = EntityID;
        WHEN 'Relationship' THEN UPDATE CharacterRelationships x SET x.IsArchived = Archived, x.ArchivedDate = v_Date, x.ArchiveReason = v_Reason WHERE x.CharacterRelationshipID = EntityID;
    END CASE;
END //

CREATE OR REPLACE PROCEDURE Archive_List(IN ProjectID INT, IN EntityType VARCHAR(50))
BEGIN
    CALL ArchiveItem_Collect(ProjectID, EntityType, NULL);
    SELECT a.EntityType, a.EntityID, a.ProjectName, a.DisplayName, a.ParentLabel, a.ArchivedDate, a.ArchiveReason
    FROM ArchiveItems a
    WHERE a.IsArchived = 1
    ORDER BY a.ArchivedDate DESC, a.EntityType, a.DisplayName;
END //

-- Every project, archived ones too, for the project filter.
CREATE OR REPLACE PROCEDURE Archive_ProjectFilterList()
BEGIN
    SELECT p.ProjectID, p.ProjectName, p.Description, p.IsArchived FROM Projects p ORDER BY p.ProjectName, p.ProjectID;
END //

CREATE OR REPLACE PROCEDURE Archive_Entity(IN EntityType VARCHAR(50), IN EntityID INT, IN Reason VARCHAR(500))
BEGIN
    CALL ArchiveItem_SetArchived(EntityType, EntityID, 1, Reason);
END //

-- Restores the item and the archived items it belongs to, up to its project, so that it is back
-- in its list.
CREATE OR REPLACE PROCEDURE Archive_Restore(IN EntityType VARCHAR(50), IN EntityID INT)
BEGIN
    DECLARE v_Type VARCHAR(50) DEFAULT EntityType;
    DECLARE v_ID INT DEFAULT EntityID;

    WHILE v_ID IS NOT NULL DO
        CALL ArchiveItem_SetArchived(v_Type, v_ID, 0, NULL);
        CALL ArchiveItem_Collect(NULL, v_Type, v_ID);
        SET v_Type = (SELECT a.ParentType FROM ArchiveItems a);
        SET v_ID = (SELECT a.ParentID FROM ArchiveItems a);
    END WHILE;
END //

-- Whether ArchiveItem_DeleteRows is deleting the item.
CREATE OR REPLACE FUNCTION IsBeingDeleted(Kind VARCHAR(50), ID INT) RETURNS TINYINT(1) READS SQL DATA
    RETURN EXISTS (SELECT 1 FROM DeletedItems d WHERE d.EntityType = Kind AND d.EntityID = ID) //

-- Deletes an item with everything that hangs off it. First the items it takes with it are listed
-- in DeletedItems, from the top down: a project takes its books, plot lines, characters,
-- locations, story assets and scenarios; a book its chapters and scenarios; a chapter its scenes;
-- a plot line its threads; a character its relationships. Then the references to them from rows
-- that stay are cleared, and last the rows are deleted, those that point at others first. A table
-- that hangs off these items gets its delete here.
CREATE OR REPLACE PROCEDURE ArchiveItem_DeleteRows(IN EntityType VARCHAR(50), IN EntityID INT)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE DeletedItems (EntityType VARCHAR(50) NOT NULL, EntityID INT NOT NULL, PRIMARY KEY (EntityType, EntityID));
    INSERT INTO DeletedItems VALUES (EntityType, EntityID);
    INSERT INTO DeletedItems SELECT 'Book', x.BookID FROM Books x WHERE IsBeingDeleted('Project', x.ProjectID);
    INSERT INTO DeletedItems SELECT 'Chapter', x.ChapterID FROM Chapters x WHERE IsBeingDeleted('Book', x.BookID);
    INSERT INTO DeletedItems SELECT 'Scene', x.SceneID FROM Scenes x WHERE IsBeingDeleted('Chapter', x.ChapterID);
    INSERT INTO DeletedItems SELECT 'PlotLine', x.PlotLineID FROM PlotLines x WHERE IsBeingDeleted('Project', x.ProjectID);
    INSERT INTO DeletedItems SELECT 'PlotThread', x.PlotThreadID FROM PlotThreads x WHERE IsBeingDeleted('PlotLine', x.PlotLineID);
    INSERT INTO DeletedItems SELECT 'Character', x.CharacterID FROM Characters x WHERE IsBeingDeleted('Project', x.ProjectID);
    INSERT IGNORE INTO DeletedItems SELECT 'Relationship', x.CharacterRelationshipID FROM CharacterRelationships x
    WHERE IsBeingDeleted('Project', x.ProjectID) OR IsBeingDeleted('Character', x.CharacterAID) OR IsBeingDeleted('Character', x.CharacterBID);
    INSERT INTO DeletedItems SELECT 'Location', x.LocationID FROM Locations x WHERE IsBeingDeleted('Project', x.ProjectID);
    INSERT INTO DeletedItems SELECT 'StoryAsset', x.StoryAssetID FROM StoryAssets x WHERE IsBeingDeleted('Project', x.ProjectID);
    INSERT IGNORE INTO DeletedItems SELECT 'Scenario', x.ScenarioID FROM Scenarios x
    WHERE IsBeingDeleted('Project', x.ProjectID) OR IsBeingDeleted('Book', x.BookID);

    UPDATE Scenes x SET x.POVCharacterID = NULL WHERE IsBeingDeleted('Character', x.POVCharacterID);
    UPDATE Scenes x SET x.PrimaryLocationID = NULL WHERE IsBeingDeleted('Location', x.PrimaryLocationID);
    UPDATE Characters x SET x.AgeReferenceSceneID = NULL WHERE IsBeingDeleted('Scene', x.AgeReferenceSceneID);
    UPDATE SceneCharacters x
    SET x.LocationID = IF(IsBeingDeleted('Location', x.LocationID), NULL, x.LocationID),
        x.EntryLocationID = IF(IsBeingDeleted('Location', x.EntryLocationID), NULL, x.EntryLocationID),
        x.ExitLocationID = IF(IsBeingDeleted('Location', x.ExitLocationID), NULL, x.ExitLocationID);
    UPDATE Locations x SET x.ParentLocationID = NULL WHERE IsBeingDeleted('Location', x.ParentLocationID);
    UPDATE StoryAssets x SET x.CurrentLocationID = NULL WHERE IsBeingDeleted('Location', x.CurrentLocationID);
    UPDATE PlotLines x
    SET x.ParentPlotLineID = IF(IsBeingDeleted('PlotLine', x.ParentPlotLineID), NULL, x.ParentPlotLineID),
        x.BookID = IF(IsBeingDeleted('Book', x.BookID), NULL, x.BookID);
    UPDATE PlotThreads x
    SET x.IntroducedSceneID = IF(IsBeingDeleted('Scene', x.IntroducedSceneID), NULL, x.IntroducedSceneID),
        x.PlannedResolutionSceneID = IF(IsBeingDeleted('Scene', x.PlannedResolutionSceneID), NULL, x.PlannedResolutionSceneID),
        x.ActualResolutionSceneID = IF(IsBeingDeleted('Scene', x.ActualResolutionSceneID), NULL, x.ActualResolutionSceneID);
    UPDATE CharacterRelationships x
    SET x.StartSceneID = IF(IsBeingDeleted('Scene', x.StartSceneID), NULL, x.StartSceneID),
        x.EndSceneID = IF(IsBeingDeleted('Scene', x.EndSceneID), NULL, x.EndSceneID),
        x.InitialBookID = IF(IsBeingDeleted('Book', x.InitialBookID), NULL, x.InitialBookID);

    DELETE x FROM ScenarioWarnings x WHERE IsBeingDeleted('Scenario', x.ScenarioID) OR IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM ScenarioScenes x
    WHERE IsBeingDeleted('Scenario', x.ScenarioID) OR IsBeingDeleted('Scene', x.SceneID) OR IsBeingDeleted('Chapter', x.ChapterID);
    DELETE x FROM Scenarios x WHERE IsBeingDeleted('Scenario', x.ScenarioID);
    DELETE x FROM ContinuityWarnings x WHERE IsBeingDeleted('Project', x.ProjectID) OR IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM ContinuityValidationRuns x WHERE IsBeingDeleted('Project', x.ProjectID);
    DELETE x FROM SceneDependencies x
    WHERE IsBeingDeleted('Project', x.ProjectID) OR IsBeingDeleted('Scene', x.SourceSceneID) OR IsBeingDeleted('Scene', x.TargetSceneID);
    DELETE x FROM CharacterAttributeEvents x WHERE IsBeingDeleted('Character', x.CharacterID) OR IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM CharacterKnowledge x
    WHERE IsBeingDeleted('Character', x.CharacterID) OR IsBeingDeleted('Scene', x.SceneID)
       OR IsBeingDeleted('StoryAsset', x.StoryAssetID) OR IsBeingDeleted('PlotThread', x.PlotThreadID);
    DELETE x FROM ThreadEvents x WHERE IsBeingDeleted('PlotThread', x.PlotThreadID) OR IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM AssetEvents x WHERE IsBeingDeleted('StoryAsset', x.StoryAssetID) OR IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM AssetDependencies x WHERE IsBeingDeleted('StoryAsset', x.SourceAssetID) OR IsBeingDeleted('StoryAsset', x.TargetAssetID);
    DELETE x FROM AssetCustodyEventCustodians x WHERE IsBeingDeleted('Character', x.CharacterID);
    DELETE x FROM AssetCustodyEvents x WHERE IsBeingDeleted('StoryAsset', x.StoryAssetID) OR IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM SceneAssetLocations x
    WHERE IsBeingDeleted('StoryAsset', x.StoryAssetID) OR IsBeingDeleted('Scene', x.SceneID) OR IsBeingDeleted('Location', x.LocationID);
    DELETE x FROM LocationRelationships x WHERE IsBeingDeleted('Location', x.FromLocationID) OR IsBeingDeleted('Location', x.ToLocationID);
    DELETE x FROM PlotThreads x WHERE IsBeingDeleted('PlotThread', x.PlotThreadID);
    DELETE x FROM PlotLines x WHERE IsBeingDeleted('PlotLine', x.PlotLineID);
    DELETE x FROM RelationshipEvents x WHERE IsBeingDeleted('Relationship', x.CharacterRelationshipID) OR IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM CharacterRelationships x WHERE IsBeingDeleted('Relationship', x.CharacterRelationshipID);
    DELETE x FROM SceneCharacters x WHERE IsBeingDeleted('Scene', x.SceneID) OR IsBeingDeleted('Character', x.CharacterID);
    DELETE x FROM Characters x WHERE IsBeingDeleted('Character', x.CharacterID);
    DELETE x FROM ScenePurposes x WHERE IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM SceneWorkflows x WHERE IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM SceneNotes x WHERE IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM SceneChecklistItems x WHERE IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM SceneAttachments x WHERE IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM ChapterGoals x WHERE IsBeingDeleted('Chapter', x.ChapterID);
    DELETE x FROM SceneMetricValues x WHERE IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM Scenes x WHERE IsBeingDeleted('Scene', x.SceneID);
    DELETE x FROM Chapters x WHERE IsBeingDeleted('Chapter', x.ChapterID);
    DELETE x FROM Books x WHERE IsBeingDeleted('Book', x.BookID);
    DELETE x FROM Locations x WHERE IsBeingDeleted('Location', x.LocationID);
    DELETE x FROM StoryAssets x WHERE IsBeingDeleted('StoryAsset', x.StoryAssetID);
    DELETE x FROM ProjectTimelineMetricSettings x WHERE IsBeingDeleted('Project', x.ProjectID);
    DELETE x FROM ProjectTimelineSettings x WHERE IsBeingDeleted('Project', x.ProjectID);
    DELETE x FROM TimelineViewPresets x WHERE IsBeingDeleted('Project', x.ProjectID) OR IsBeingDeleted('Book', x.BookID);
    DELETE x FROM SceneMetricTypes x WHERE IsBeingDeleted('Project', x.ProjectID);
    DELETE x FROM Projects x WHERE IsBeingDeleted('Project', x.ProjectID);
END //

-- Deletes an archived item for good, with everything that hangs off it, once the confirmation
-- text is its exact name. One result row either way: whether it was deleted, and why.
CREATE OR REPLACE PROCEDURE Archive_DeleteForever(IN EntityType VARCHAR(50), IN EntityID INT, IN ConfirmationText VARCHAR(500))
BEGIN
    DECLARE v_Name VARCHAR(500);
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;

    CALL ArchiveItem_Collect(NULL, EntityType, EntityID);
    SET v_Name = (SELECT a.DisplayName FROM ArchiveItems a WHERE a.IsArchived = 1);
    IF v_Name IS NULL THEN
        SELECT 0 AS Succeeded, 'Only an archived item can be deleted forever. Nothing was deleted.' AS Message;
    ELSEIF ConfirmationText IS NULL OR BINARY ConfirmationText <> v_Name THEN
        SELECT 0 AS Succeeded, CONCAT('Type the exact name "', v_Name, '" to delete it forever. Nothing was deleted.') AS Message;
    ELSE
        START TRANSACTION;
        CALL ArchiveItem_DeleteRows(EntityType, EntityID);
        COMMIT;
        SELECT 1 AS Succeeded, CONCAT('"', v_Name, '" was deleted forever.') AS Message;
    END IF;
END //

-- ---------------------------------------------------------------------------------------------
-- Characters, their scene appearances, attribute changes, knowledge and relationships
-- ---------------------------------------------------------------------------------------------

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
    UPDATE Characters ch SET ch.IsArchived = 1, ch.ArchivedDate = UTC_TIMESTAMP(6) WHERE ch.CharacterID = CharacterID;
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
    UPDATE CharacterRelationships r SET r.IsArchived = 1, r.ArchivedDate = UTC_TIMESTAMP(6) WHERE r.CharacterRelationshipID = CharacterRelationshipID;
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

-- ---------------------------------------------------------------------------------------------
-- The project timeline, its settings and saved views
-- ---------------------------------------------------------------------------------------------

-- One book (or all) of a project in story order: the project, books, chapters, scenes, their
-- purposes, the chosen metrics and their values, and the visible plot lines with their thread
-- events. The metric and plot sets are empty unless asked for.
CREATE OR REPLACE PROCEDURE Timeline_GetByProject(
    IN ProjectID INT,
    IN BookID INT,
    IN IncludeMetrics TINYINT(1),
    IN SelectedMetricTypeIDs VARCHAR(4000),
    IN IncludePlotLines TINYINT(1))
BEGIN
    CALL Project_Get(ProjectID);

    SELECT b.BookID, b.ProjectID, b.BookTitle, b.BookNumber, b.Description, b.SortOrder
    FROM Books b
    WHERE b.ProjectID = ProjectID AND b.IsArchived = 0 AND (BookID IS NULL OR b.BookID = BookID)
    ORDER BY b.BookNumber, b.SortOrder, b.BookID;

    SELECT c.ChapterID, c.BookID, c.ChapterNumber, c.ChapterTitle, c.Summary, c.RevisionStatusID, c.SortOrder
    FROM Chapters c
    JOIN Books b ON b.BookID = c.BookID
    WHERE b.ProjectID = ProjectID AND b.IsArchived = 0 AND c.IsArchived = 0 AND (BookID IS NULL OR b.BookID = BookID)
    ORDER BY b.BookNumber, b.SortOrder, c.ChapterNumber, c.SortOrder, c.ChapterID;

    SELECT s.SceneID, s.ChapterID, s.SceneNumber, s.SceneTitle, s.Summary, s.TimeModeID, s.StartDateTime, s.EndDateTime,
           s.DurationAmount, s.DurationUnitID, s.RelativeTimeText, s.TimeConfidenceID, s.ScenePurposeNotes,
           s.SceneOutcomeNotes, s.RevisionStatusID, s.PrimaryLocationID, s.POVCharacterID, s.SortOrder
    FROM SceneStoryOrder o
    JOIN Scenes s ON s.SceneID = o.SceneID
    WHERE o.ProjectID = ProjectID AND (BookID IS NULL OR o.BookID = BookID)
    ORDER BY o.StoryIndex;

    SELECT p.SceneID, p.ScenePurposeTypeID, t.PurposeName
    FROM ScenePurposes p
    JOIN ScenePurposeTypes t ON t.ScenePurposeTypeID = p.ScenePurposeTypeID
    JOIN SceneStoryOrder o ON o.SceneID = p.SceneID
    WHERE o.ProjectID = ProjectID AND (BookID IS NULL OR o.BookID = BookID)
    ORDER BY o.StoryIndex, t.SortOrder;

    SELECT m.MetricTypeID, m.ProjectID, m.MetricName, m.Description, m.MinValue, m.`MaxValue`, m.DefaultValue,
           m.SortOrder, m.IsActive
    FROM SceneMetricTypes m
    WHERE IncludeMetrics = 1 AND m.ProjectID = ProjectID AND FIND_IN_SET(m.MetricTypeID, SelectedMetricTypeIDs) > 0
    ORDER BY FIND_IN_SET(m.MetricTypeID, SelectedMetricTypeIDs);

    SELECT v.SceneID, v.MetricTypeID, v.Value
    FROM SceneMetricValues v
    JOIN SceneStoryOrder o ON o.SceneID = v.SceneID
    WHERE IncludeMetrics = 1 AND o.ProjectID = ProjectID AND (BookID IS NULL OR o.BookID = BookID)
      AND FIND_IN_SET(v.MetricTypeID, SelectedMetricTypeIDs) > 0
    ORDER BY o.StoryIndex;

    SELECT l.PlotLineID, l.ProjectID, l.BookID, l.PlotLineName, l.PlotLineTypeID, l.Description, l.ParentPlotLineID,
           l.SortOrder, l.Colour, l.IsMainPlot, l.IsVisibleOnTimeline
    FROM PlotLines l
    WHERE IncludePlotLines = 1 AND l.ProjectID = ProjectID AND l.IsArchived = 0 AND l.IsVisibleOnTimeline = 1
      AND (BookID IS NULL OR l.BookID IS NULL OR l.BookID = BookID)
    ORDER BY l.SortOrder, l.PlotLineName;

    SELECT e.ThreadEventID, e.PlotThreadID, e.SceneID, e.ThreadEventTypeID AS EventTypeID, e.EventTitle,
           e.EventDescription, pt.PlotLineID, pt.ThreadTitle
    FROM ThreadEvents e
    JOIN PlotThreads pt ON pt.PlotThreadID = e.PlotThreadID AND pt.IsArchived = 0
    JOIN PlotLines l ON l.PlotLineID = pt.PlotLineID AND l.IsArchived = 0
    JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
    WHERE IncludePlotLines = 1 AND o.ProjectID = ProjectID AND (BookID IS NULL OR o.BookID = BookID)
    ORDER BY o.StoryIndex, e.ThreadEventID;
END //

-- The project's assets, and their events in the scenes of one book (or all) in story order.
CREATE OR REPLACE PROCEDURE AssetTimeline_GetByProject(IN projectId INT, IN bookId INT)
BEGIN
    SELECT a.StoryAssetID, a.ProjectID, a.AssetName, a.AssetKindID, a.Description, a.Importance, a.CurrentStateID,
           a.CurrentLocationID, a.IsResolved, a.ShowInQuickAddBar
    FROM StoryAssets a
    WHERE a.ProjectID = projectId AND a.IsArchived = 0
    ORDER BY a.Importance DESC, a.AssetName;

    SELECT e.AssetEventID, e.StoryAssetID, e.SceneID, o.SceneLabel AS SceneTitle, e.AssetEventTypeID, e.FromStateID,
           e.ToStateID, e.EventTitle, e.EventDescription
    FROM AssetEvents e
    JOIN StoryAssets a ON a.StoryAssetID = e.StoryAssetID AND a.IsArchived = 0
    JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
    WHERE o.ProjectID = projectId AND (bookId IS NULL OR o.BookID = bookId)
    ORDER BY o.StoryIndex, e.AssetEventID;
END //

CREATE OR REPLACE PROCEDURE LocationRelationship_ListByProject(IN ProjectID INT)
BEGIN
    SELECT r.LocationRelationshipID, r.FromLocationID, r.ToLocationID, r.LocationRelationshipTypeID, r.IsBidirectional,
           r.Strength, r.CanHearNormalSpeech, r.CanHearLoudNoise, r.CanSeeMovement, r.CanSeeClearly,
           r.CanTravelDirectly, r.Notes
    FROM LocationRelationships r
    JOIN Locations f ON f.LocationID = r.FromLocationID AND f.IsArchived = 0
    JOIN Locations t ON t.LocationID = r.ToLocationID AND t.IsArchived = 0
    WHERE r.IsArchived = 0 AND f.ProjectID = ProjectID
    ORDER BY f.LocationName, t.LocationName, r.LocationRelationshipID;
END //

CREATE OR REPLACE PROCEDURE ProjectTimelineSettings_Get(IN ProjectID INT)
BEGIN
    SELECT t.ProjectID, t.ShowSceneCards, t.ShowMetricShape, t.ShowPlotLines, t.ShowStoryAssets,
           t.ShowCharacterAppearances, t.ShowWarnings
    FROM ProjectTimelineSettings t
    WHERE t.ProjectID = ProjectID;
END //

CREATE OR REPLACE PROCEDURE ProjectTimelineSettings_MetricTypes(IN ProjectID INT)
BEGIN
    SELECT m.MetricTypeID, m.ProjectID, m.MetricName, m.Description, m.MinValue, m.`MaxValue`, m.DefaultValue,
           m.SortOrder, m.IsActive
    FROM SceneMetricTypes m
    WHERE m.ProjectID = ProjectID AND m.IsActive = 1
    ORDER BY m.SortOrder, m.MetricTypeID;
END //

CREATE OR REPLACE PROCEDURE ProjectTimelineMetricSettings_List(IN ProjectID INT)
BEGIN
    SELECT t.ProjectID, t.MetricTypeID, t.SortOrder
    FROM ProjectTimelineMetricSettings t
    JOIN SceneMetricTypes m ON m.MetricTypeID = t.MetricTypeID AND m.IsActive = 1
    WHERE t.ProjectID = ProjectID
    ORDER BY t.SortOrder;
END //

-- The lane switches and the chosen metrics, in the order given; ids that are not metrics of the
-- project are left out.
CREATE OR REPLACE PROCEDURE ProjectTimelineSettings_Save(
    IN ProjectID INT,
    IN ShowSceneCards TINYINT(1),
    IN ShowMetricShape TINYINT(1),
    IN ShowPlotLines TINYINT(1),
    IN ShowStoryAssets TINYINT(1),
    IN ShowCharacterAppearances TINYINT(1),
    IN ShowWarnings TINYINT(1),
    IN SelectedMetricTypeIDs VARCHAR(4000))
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;

    START TRANSACTION;
    INSERT INTO ProjectTimelineSettings (ProjectID, ShowSceneCards, ShowMetricShape, ShowPlotLines, ShowStoryAssets,
                                         ShowCharacterAppearances, ShowWarnings, UpdatedDate)
    VALUES (ProjectID, ShowSceneCards, ShowMetricShape, ShowPlotLines, ShowStoryAssets, ShowCharacterAppearances,
            ShowWarnings, UTC_TIMESTAMP(6))
    ON DUPLICATE KEY UPDATE ShowSceneCards = VALUES(ShowSceneCards), ShowMetricShape = VALUES(ShowMetricShape),
        ShowPlotLines = VALUES(ShowPlotLines), ShowStoryAssets = VALUES(ShowStoryAssets),
        ShowCharacterAppearances = VALUES(ShowCharacterAppearances), ShowWarnings = VALUES(ShowWarnings),
        UpdatedDate = VALUES(UpdatedDate);

    DELETE t FROM ProjectTimelineMetricSettings t WHERE t.ProjectID = ProjectID;
    INSERT INTO ProjectTimelineMetricSettings (ProjectID, MetricTypeID, SortOrder)
    SELECT ProjectID, j.MetricTypeID, j.Position
    FROM JSON_TABLE(CONCAT('[', SelectedMetricTypeIDs, ']'), '$[*]' COLUMNS (Position FOR ORDINALITY, MetricTypeID INT PATH '$')) j
    JOIN SceneMetricTypes m ON m.MetricTypeID = j.MetricTypeID AND m.ProjectID = ProjectID;
    COMMIT;
END //

-- A book's views and the project-wide ones; with no book, all of the project's views.
CREATE OR REPLACE PROCEDURE TimelineViewPreset_List(IN ProjectID INT, IN BookID INT)
BEGIN
    SELECT p.TimelineViewPresetID, p.ProjectID, p.BookID, p.PresetName, p.FilterJson, p.VisibilityJson, p.FocusType, p.FocusID
    FROM TimelineViewPresets p
    WHERE p.ProjectID = ProjectID AND p.IsArchived = 0 AND (BookID IS NULL OR p.BookID IS NULL OR p.BookID = BookID)
    ORDER BY p.PresetName, p.TimelineViewPresetID;
END //

CREATE OR REPLACE PROCEDURE TimelineViewPreset_Get(IN TimelineViewPresetID INT)
BEGIN
    SELECT p.TimelineViewPresetID, p.ProjectID, p.BookID, p.PresetName, p.FilterJson, p.VisibilityJson, p.FocusType, p.FocusID
    FROM TimelineViewPresets p
    WHERE p.TimelineViewPresetID = TimelineViewPresetID AND p.IsArchived = 0;
END //

CREATE OR REPLACE PROCEDURE TimelineViewPreset_Save(
    IN TimelineViewPresetID INT,
    IN ProjectID INT,
    IN BookID INT,
    IN PresetName VARCHAR(100),
    IN FilterJson LONGTEXT,
    IN VisibilityJson LONGTEXT,
    IN FocusType VARCHAR(50),
    IN FocusID INT)
BEGIN
    DECLARE v_TimelineViewPresetID INT DEFAULT TimelineViewPresetID;

    IF v_TimelineViewPresetID = 0 THEN
        INSERT INTO TimelineViewPresets (ProjectID, BookID, PresetName, FilterJson, VisibilityJson, FocusType, FocusID)
        VALUES (ProjectID, BookID, COALESCE(PresetName, ''), FilterJson, VisibilityJson, FocusType, FocusID);
        SET v_TimelineViewPresetID = LAST_INSERT_ID();
    ELSE
        UPDATE TimelineViewPresets p
        SET p.BookID = BookID, p.PresetName = COALESCE(PresetName, ''), p.FilterJson = FilterJson,
            p.VisibilityJson = VisibilityJson, p.FocusType = FocusType, p.FocusID = FocusID
        WHERE p.TimelineViewPresetID = v_TimelineViewPresetID;
    END IF;

    SELECT v_TimelineViewPresetID;
END //

CREATE OR REPLACE PROCEDURE TimelineViewPreset_Archive(IN TimelineViewPresetID INT)
BEGIN
    UPDATE TimelineViewPresets p SET p.IsArchived = 1 WHERE p.TimelineViewPresetID = TimelineViewPresetID;
END //

-- ---------------------------------------------------------------------------------------------
-- Summaries of a project: the writer dashboard and chapter workflow, story-health analytics, the
-- story bible, the exports and the Phase 1 acceptance checklist
-- ---------------------------------------------------------------------------------------------

-- Each active location with its path from the root, such as "Harbour > Warehouse".
CREATE OR REPLACE VIEW LocationPaths AS
WITH RECURSIVE paths AS (
    SELECT l.LocationID, l.ProjectID, CAST(l.LocationName AS CHAR(2000)) AS LocationPath
    FROM Locations l
    WHERE l.ParentLocationID IS NULL AND l.IsArchived = 0
    UNION ALL
    SELECT c.LocationID, c.ProjectID, CONCAT(p.LocationPath, ' > ', c.LocationName)
    FROM Locations c
    JOIN paths p ON p.LocationID = c.ParentLocationID
    WHERE c.IsArchived = 0
)
SELECT p.LocationID, p.ProjectID, p.LocationPath FROM paths p //

-- Each active scene in story order with what the summaries show of it: its numbers, POV
-- character, location and revision status, its writing workflow (the defaults when none is
-- stored) and its open warnings (neither dismissed nor intentional).
CREATE OR REPLACE VIEW SceneSummaryRows AS
SELECT o.SceneID, o.ChapterID, o.BookID, o.ProjectID, o.StoryIndex, o.SceneLabel, b.BookTitle,
       CAST(c.ChapterNumber AS DOUBLE) AS ChapterNumber, CAST(s.SceneNumber AS DOUBLE) AS SceneNumber, s.SceneTitle,
       s.Summary, s.PrimaryLocationID, lp.LocationPath, s.POVCharacterID AS PovCharacterID,
       pov.CharacterName AS PovCharacterName, r.StatusName AS RevisionStatusName,
       COALESCE(w.DraftStatus, 'Planned') AS DraftStatus, w.EstimatedWordCount, w.ActualWordCount, w.LastWorkedOn,
       COALESCE(w.ReadyForDraft, 0) AS ReadyForDraft, COALESCE(w.ReadyForRevision, 0) AS ReadyForRevision,
       COALESCE(w.ReadyForPolish, 0) AS ReadyForPolish, COALESCE(w.IsBlocked, 0) AS IsBlocked, w.BlockedReason, w.Priority,
       NULLIF(CONCAT_WS(', ', IF(w.ReadyForDraft, 'draft', NULL), IF(w.ReadyForRevision, 'revision', NULL),
                        IF(w.ReadyForPolish, 'polish', NULL)), '') AS ReadyFor,
       (SELECT COUNT(*) FROM ContinuityWarnings cw
        WHERE cw.SceneID = s.SceneID AND cw.IsActive = 1 AND cw.IsDismissed = 0 AND cw.IsIntentional = 0) AS OpenWarningCount
FROM SceneStoryOrder o
JOIN Scenes s ON s.SceneID = o.SceneID
JOIN Chapters c ON c.ChapterID = o.ChapterID
JOIN Books b ON b.BookID = o.BookID
JOIN RevisionStatuses r ON r.RevisionStatusID = s.RevisionStatusID
LEFT JOIN Characters pov ON pov.CharacterID = s.POVCharacterID AND pov.IsArchived = 0
LEFT JOIN LocationPaths lp ON lp.LocationID = s.PrimaryLocationID
LEFT JOIN SceneWorkflows w ON w.SceneID = s.SceneID //

-- How far a scene's writing has come, in one line, such as "1200 of 3000 words; ready for revision".
CREATE OR REPLACE FUNCTION WorkflowProgress(ActualWordCount INT, EstimatedWordCount INT, ReadyFor VARCHAR(100),
                                            IsBlocked TINYINT, BlockedReason VARCHAR(500)) RETURNS VARCHAR(1000) DETERMINISTIC
    RETURN CONCAT_WS('; ', CONCAT(COALESCE(ActualWordCount, 0), ' of ', COALESCE(EstimatedWordCount, '?'), ' words'),
                     CONCAT('ready for ', ReadyFor), IF(IsBlocked = 1, CONCAT('blocked', COALESCE(CONCAT(': ', BlockedReason), '')), NULL)) //

-- One row for any chapter: its stored goal, or empty fields when none is stored yet.
CREATE OR REPLACE PROCEDURE ChapterGoal_Get(IN ChapterID INT)
BEGIN
    SELECT ChapterID AS ChapterID, g.GoalSummary, g.EmotionalGoal, g.ReaderTakeaway, g.MustInclude, g.RisksOrConcerns
    FROM (SELECT 1) x
    LEFT JOIN ChapterGoals g ON g.ChapterID = ChapterID;
END //

CREATE OR REPLACE PROCEDURE ChapterGoal_Save(
    IN ChapterID INT,
    IN GoalSummary TEXT,
    IN EmotionalGoal TEXT,
    IN ReaderTakeaway TEXT,
    IN MustInclude TEXT,
    IN RisksOrConcerns TEXT)
BEGIN
    INSERT INTO ChapterGoals (ChapterID, GoalSummary, EmotionalGoal, ReaderTakeaway, MustInclude, RisksOrConcerns, UpdatedDate)
    VALUES (ChapterID, GoalSummary, EmotionalGoal, ReaderTakeaway, MustInclude, RisksOrConcerns, UTC_TIMESTAMP(6))
    ON DUPLICATE KEY UPDATE GoalSummary = VALUES(GoalSummary), EmotionalGoal = VALUES(EmotionalGoal),
                            ReaderTakeaway = VALUES(ReaderTakeaway), MustInclude = VALUES(MustInclude),
                            RisksOrConcerns = VALUES(RisksOrConcerns), UpdatedDate = VALUES(UpdatedDate);
END //

-- The chapter's active scenes in order, each with its workflow and what is still open on it.
CREATE OR REPLACE PROCEDURE ChapterWorkflow_Summary(IN ChapterID INT)
BEGIN
    SELECT r.SceneID, r.SceneNumber, r.SceneTitle, r.RevisionStatusName, r.DraftStatus, r.EstimatedWordCount,
           r.ActualWordCount, r.LastWorkedOn, r.ReadyFor, r.IsBlocked, r.BlockedReason, r.Priority, r.OpenWarningCount,
           (SELECT COUNT(*) FROM SceneChecklistItems i WHERE i.SceneID = r.SceneID AND i.IsCompleted = 0) AS OpenChecklistCount,
           (SELECT COUNT(*) FROM SceneNotes n WHERE n.SceneID = r.SceneID AND n.IsResolved = 0) AS OpenNoteCount
    FROM SceneSummaryRows r
    WHERE r.ChapterID = ChapterID
    ORDER BY r.StoryIndex;
END //

-- The dashboard's queues over the active scenes of one project, or of every project when none is
-- given. NeedsAttention: blocked scenes and scenes with open warnings; the other queues leave
-- blocked scenes out. ContinueWriting: drafts under way (ready for drafting, or past 'Planned')
-- not yet ready for revision or polish, the last worked on first. RevisionQueue: ready for
-- revision but not yet for polish. PolishingQueue: ready for polish. Any other queue is empty.
-- Within a queue the lowest priority number comes first.
CREATE OR REPLACE PROCEDURE WriterDashboard_Scenes(IN ProjectID INT, IN Queue VARCHAR(50))
BEGIN
    SELECT r.SceneID, r.ChapterID, p.ProjectName, r.SceneLabel, r.DraftStatus, r.Priority, r.LastWorkedOn,
           CASE WHEN r.IsBlocked = 1 THEN CONCAT('Blocked', COALESCE(CONCAT(': ', r.BlockedReason), ''))
                WHEN Queue = 'NeedsAttention' THEN CONCAT(r.OpenWarningCount, ' open warning(s)')
                ELSE WorkflowProgress(r.ActualWordCount, r.EstimatedWordCount, r.ReadyFor, 0, NULL) END AS Reason
    FROM SceneSummaryRows r
    JOIN Projects p ON p.ProjectID = r.ProjectID AND p.IsArchived = 0
    WHERE (ProjectID IS NULL OR r.ProjectID = ProjectID)
      AND CASE Queue
              WHEN 'ContinueWriting' THEN r.IsBlocked = 0 AND r.ReadyForRevision = 0 AND r.ReadyForPolish = 0
                                          AND (r.ReadyForDraft = 1 OR r.DraftStatus <> 'Planned')
              WHEN 'NeedsAttention' THEN r.IsBlocked = 1 OR r.OpenWarningCount > 0
              WHEN 'RevisionQueue' THEN r.IsBlocked = 0 AND r.ReadyForRevision = 1 AND r.ReadyForPolish = 0
              WHEN 'PolishingQueue' THEN r.IsBlocked = 0 AND r.ReadyForPolish = 1
              ELSE FALSE END
    ORDER BY IF(Queue = 'ContinueWriting', r.LastWorkedOn, NULL) DESC, r.Priority IS NULL, r.Priority, p.ProjectName, r.StoryIndex;
END //

-- Story-health reminders for one project or every project: open warnings, scenes with no POV
-- character, scenes with no metric values, and unresolved plot threads with no events yet.
CREATE OR REPLACE PROCEDURE WriterDashboard_Reminders(IN ProjectID INT)
BEGIN
    SELECT x.Category, x.Title, x.Detail
    FROM (
        SELECT 1 AS SortOrder, 'Continuity' AS Category, CONCAT(SUM(r.OpenWarningCount), ' open continuity warning(s)') AS Title,
               p.ProjectName AS Detail, SUM(r.OpenWarningCount) AS ItemCount
        FROM SceneSummaryRows r JOIN Projects p ON p.ProjectID = r.ProjectID AND p.IsArchived = 0
        WHERE ProjectID IS NULL OR r.ProjectID = ProjectID
        GROUP BY p.ProjectID, p.ProjectName
        UNION ALL
        SELECT 2, 'Point of view', CONCAT(COUNT(*), ' scene(s) without a POV character'), p.ProjectName, COUNT(*)
        FROM SceneSummaryRows r JOIN Projects p ON p.ProjectID = r.ProjectID AND p.IsArchived = 0
        WHERE (ProjectID IS NULL OR r.ProjectID = ProjectID) AND r.PovCharacterName IS NULL
        GROUP BY p.ProjectID, p.ProjectName
        UNION ALL
        SELECT 3, 'Scene metrics', CONCAT(COUNT(*), ' scene(s) without metric values'), p.ProjectName, COUNT(*)
        FROM SceneSummaryRows r JOIN Projects p ON p.ProjectID = r.ProjectID AND p.IsArchived = 0
        WHERE (ProjectID IS NULL OR r.ProjectID = ProjectID)
          AND NOT EXISTS (SELECT 1 FROM SceneMetricValues v WHERE v.SceneID = r.SceneID AND v.Value IS NOT NULL)
        GROUP BY p.ProjectID, p.ProjectName
        UNION ALL
        SELECT 4, 'Plot thread', CONCAT(t.ThreadTitle, ' has no events yet'), CONCAT(p.ProjectName, ': ', ts.StatusName), 1
        FROM PlotThreads t
        JOIN PlotLines l ON l.PlotLineID = t.PlotLineID AND l.IsArchived = 0
        JOIN Projects p ON p.ProjectID = l.ProjectID AND p.IsArchived = 0
        JOIN ThreadStatuses ts ON ts.ThreadStatusID = t.ThreadStatusID
        WHERE (ProjectID IS NULL OR l.ProjectID = ProjectID) AND t.IsArchived = 0 AND ts.StatusName NOT IN ('Resolved', 'Abandoned')
          AND NOT EXISTS (SELECT 1 FROM ThreadEvents e JOIN SceneStoryOrder o ON o.SceneID = e.SceneID WHERE e.PlotThreadID = t.PlotThreadID)
    ) x
    WHERE x.ItemCount > 0
    ORDER BY x.SortOrder, x.Detail, x.Title;
END //

-- A thread's or an asset's health over the scenes in view: closed, untouched, quiet for ten or
-- more scenes since its last event, or active.
CREATE OR REPLACE FUNCTION StoryHealthNote(ClosedAs VARCHAR(100), EventCount INT, ScenesSinceLastEvent INT) RETURNS VARCHAR(200) DETERMINISTIC
    RETURN CASE WHEN ClosedAs IS NOT NULL THEN ClosedAs
                WHEN EventCount = 0 THEN 'No events in these scenes'
                WHEN ScenesSinceLastEvent >= 10 THEN CONCAT('Quiet for ', ScenesSinceLastEvent, ' scenes')
                ELSE 'Active' END //

-- Story health of a project's active scenes, narrowed by book and by chapter and scene number
-- ranges (a NULL bound is open). The scenes in scope go into the temporary table
-- AnalyticsScenes, and the fifteen result sets are computed over them, in the order
-- AnalyticsRepository reads them.
CREATE OR REPLACE PROCEDURE Analytics_StoryHealth(
    IN ProjectID INT,
    IN BookID INT,
    IN StartChapterNumber DECIMAL(9,2),
    IN EndChapterNumber DECIMAL(9,2),
    IN StartSceneNumber DECIMAL(9,2),
    IN EndSceneNumber DECIMAL(9,2))
BEGIN
    DECLARE v_LastIndex INT;
    DECLARE v_SceneCount INT;

    CREATE OR REPLACE TEMPORARY TABLE AnalyticsScenes AS
    SELECT r.*
    FROM SceneSummaryRows r
    WHERE r.ProjectID = ProjectID AND (BookID IS NULL OR r.BookID = BookID)
      AND (StartChapterNumber IS NULL OR r.ChapterNumber >= StartChapterNumber)
      AND (EndChapterNumber IS NULL OR r.ChapterNumber <= EndChapterNumber)
      AND (StartSceneNumber IS NULL OR r.SceneNumber >= StartSceneNumber)
      AND (EndSceneNumber IS NULL OR r.SceneNumber <= EndSceneNumber);
    SELECT MAX(a.StoryIndex), COUNT(*) INTO v_LastIndex, v_SceneCount FROM AnalyticsScenes a;

    SELECT m.MetricName, a.StoryIndex AS GlobalSceneIndex, v.Value, a.SceneID, a.ChapterNumber, a.SceneNumber
    FROM AnalyticsScenes a
    JOIN SceneMetricValues v ON v.SceneID = a.SceneID
    JOIN SceneMetricTypes m ON m.MetricTypeID = v.MetricTypeID
    WHERE m.IsActive = 1 AND v.Value IS NOT NULL
    ORDER BY m.SortOrder, m.MetricName, a.StoryIndex;

    SELECT rs.StatusName AS RevisionStatusName, COUNT(a.SceneID) AS SceneCount,
           ROUND(100 * COUNT(a.SceneID) / NULLIF(v_SceneCount, 0)) AS Percent
    FROM RevisionStatuses rs
    LEFT JOIN AnalyticsScenes a ON a.RevisionStatusName = rs.StatusName
    WHERE rs.IsActive = 1
    GROUP BY rs.RevisionStatusID, rs.StatusName, rs.SortOrder
    ORDER BY rs.SortOrder;

    SELECT a.SceneID, a.SceneLabel, a.RevisionStatusName,
           IF(a.IsBlocked = 1, CONCAT('Blocked', COALESCE(CONCAT(': ', a.BlockedReason), '')), 'Ready for revision') AS Reason
    FROM AnalyticsScenes a
    WHERE a.IsBlocked = 1 OR a.ReadyForRevision = 1
    ORDER BY a.StoryIndex;

    SELECT t.PurposeName, COUNT(a.SceneID) AS SceneCount
    FROM ScenePurposeTypes t
    LEFT JOIN ScenePurposes sp ON sp.ScenePurposeTypeID = t.ScenePurposeTypeID
    LEFT JOIN AnalyticsScenes a ON a.SceneID = sp.SceneID
    WHERE t.IsActive = 1
    GROUP BY t.ScenePurposeTypeID, t.PurposeName, t.SortOrder
    ORDER BY t.SortOrder;

    SELECT g.SceneID, g.SceneLabel, g.GapDescription
    FROM (
        SELECT a.SceneID, a.SceneLabel, a.StoryIndex,
               CONCAT_WS(', ',
                   IF(EXISTS (SELECT 1 FROM ScenePurposes sp WHERE sp.SceneID = a.SceneID), NULL, 'no purpose'),
                   IF(a.PovCharacterName IS NULL, 'no POV character', NULL),
                   IF(a.LocationPath IS NULL, 'no location', NULL),
                   IF(EXISTS (SELECT 1 FROM SceneCharacters sc WHERE sc.SceneID = a.SceneID), NULL, 'no characters'),
                   IF(EXISTS (SELECT 1 FROM SceneMetricValues v WHERE v.SceneID = a.SceneID AND v.Value IS NOT NULL), NULL, 'no metric values'))
                   AS GapDescription
        FROM AnalyticsScenes a
    ) g
    WHERE g.GapDescription <> ''
    ORDER BY g.StoryIndex;

    SELECT h.PlotThreadID, h.ThreadTitle, h.ThreadStatusName, h.Importance, h.EventCount, h.LastSceneLabel, h.ScenesSinceLastEvent,
           StoryHealthNote(IF(h.ThreadStatusName IN ('Resolved', 'Abandoned'), h.ThreadStatusName, NULL), h.EventCount, h.ScenesSinceLastEvent) AS HealthNote
    FROM (
        SELECT t.PlotThreadID, t.ThreadTitle, ts.StatusName AS ThreadStatusName, t.Importance, COUNT(a.SceneID) AS EventCount,
               SUBSTRING_INDEX(GROUP_CONCAT(a.SceneLabel ORDER BY a.StoryIndex DESC SEPARATOR '\n'), '\n', 1) AS LastSceneLabel,
               v_LastIndex - MAX(a.StoryIndex) AS ScenesSinceLastEvent
        FROM PlotThreads t
        JOIN PlotLines l ON l.PlotLineID = t.PlotLineID
        JOIN ThreadStatuses ts ON ts.ThreadStatusID = t.ThreadStatusID
        LEFT JOIN ThreadEvents e ON e.PlotThreadID = t.PlotThreadID
        LEFT JOIN AnalyticsScenes a ON a.SceneID = e.SceneID
        WHERE l.ProjectID = ProjectID AND l.IsArchived = 0 AND t.IsArchived = 0
        GROUP BY t.PlotThreadID, t.ThreadTitle, ts.StatusName, t.Importance
    ) h
    ORDER BY h.Importance DESC, h.ThreadTitle, h.PlotThreadID;

    SELECT h.StoryAssetID, h.AssetName, h.CurrentStateName, h.IsResolved, h.EventCount, h.LastSceneLabel, h.ScenesSinceLastEvent,
           StoryHealthNote(IF(h.IsResolved = 1, 'Resolved', NULL), h.EventCount, h.ScenesSinceLastEvent) AS HealthNote
    FROM (
        SELECT sa.StoryAssetID, sa.AssetName, st.StateName AS CurrentStateName, sa.IsResolved, sa.Importance,
               COUNT(a.SceneID) AS EventCount,
               SUBSTRING_INDEX(GROUP_CONCAT(a.SceneLabel ORDER BY a.StoryIndex DESC SEPARATOR '\n'), '\n', 1) AS LastSceneLabel,
               v_LastIndex - MAX(a.StoryIndex) AS ScenesSinceLastEvent
        FROM StoryAssets sa
        LEFT JOIN AssetStates st ON st.AssetStateID = sa.CurrentStateID
        LEFT JOIN AssetEvents e ON e.StoryAssetID = sa.StoryAssetID
        LEFT JOIN AnalyticsScenes a ON a.SceneID = e.SceneID
        WHERE sa.ProjectID = ProjectID AND sa.IsArchived = 0
        GROUP BY sa.StoryAssetID, sa.AssetName, st.StateName, sa.IsResolved, sa.Importance
    ) h
    ORDER BY h.Importance DESC, h.AssetName, h.StoryAssetID;

    SELECT sv.SeverityName, COUNT(*) AS WarningCount
    FROM AnalyticsScenes a
    JOIN ContinuityWarnings w ON w.SceneID = a.SceneID AND w.IsActive = 1 AND w.IsDismissed = 0 AND w.IsIntentional = 0
    JOIN WarningSeverities sv ON sv.WarningSeverityID = w.WarningSeverityID
    GROUP BY sv.WarningSeverityID, sv.SeverityName, sv.SortOrder
    ORDER BY sv.SortOrder;

    SELECT wt.TypeName AS WarningTypeName, COUNT(*) AS WarningCount
    FROM AnalyticsScenes a
    JOIN ContinuityWarnings w ON w.SceneID = a.SceneID AND w.IsActive = 1 AND w.IsDismissed = 0 AND w.IsIntentional = 0
    JOIN WarningTypes wt ON wt.WarningTypeID = w.WarningTypeID
    GROUP BY wt.WarningTypeID, wt.TypeName
    ORDER BY WarningCount DESC, wt.TypeName;

    SELECT a.SceneID, a.SceneLabel, a.OpenWarningCount AS WarningCount
    FROM AnalyticsScenes a
    WHERE a.OpenWarningCount > 0
    ORDER BY a.OpenWarningCount DESC, a.StoryIndex
    LIMIT 10;

    SELECT a.PovCharacterID AS CharacterID, COALESCE(a.PovCharacterName, 'Not set') AS CharacterName, COUNT(*) AS SceneCount,
           ROUND(100 * COUNT(*) / v_SceneCount) AS Percent
    FROM AnalyticsScenes a
    GROUP BY a.PovCharacterID, a.PovCharacterName
    ORDER BY SceneCount DESC, CharacterName;

    SELECT a.ChapterID, ChapterLabel(a.ChapterID) AS ChapterLabel, COUNT(DISTINCT a.PovCharacterID) AS PovCount,
           GROUP_CONCAT(DISTINCT a.PovCharacterName ORDER BY a.PovCharacterName SEPARATOR ', ') AS PovNames
    FROM AnalyticsScenes a
    WHERE a.PovCharacterName IS NOT NULL
    GROUP BY a.ChapterID
    HAVING PovCount > 1
    ORDER BY MIN(a.StoryIndex);

    SELECT c.CharacterID, c.CharacterName, COUNT(*) AS AppearanceCount,
           SUBSTRING_INDEX(GROUP_CONCAT(a.SceneLabel ORDER BY a.StoryIndex SEPARATOR '\n'), '\n', 1) AS FirstSceneLabel,
           SUBSTRING_INDEX(GROUP_CONCAT(a.SceneLabel ORDER BY a.StoryIndex DESC SEPARATOR '\n'), '\n', 1) AS LastSceneLabel
    FROM AnalyticsScenes a
    JOIN SceneCharacterRows c ON c.SceneID = a.SceneID
    GROUP BY c.CharacterID, c.CharacterName
    ORDER BY AppearanceCount DESC, c.CharacterName;

    SELECT a.SceneID, a.SceneLabel, COUNT(*) AS CharacterCount
    FROM AnalyticsScenes a
    JOIN SceneCharacterRows c ON c.SceneID = a.SceneID
    GROUP BY a.SceneID, a.SceneLabel, a.StoryIndex
    ORDER BY CharacterCount DESC, a.StoryIndex
    LIMIT 10;

    SELECT a.PrimaryLocationID AS LocationID, a.LocationPath, COUNT(*) AS SceneCount
    FROM AnalyticsScenes a
    WHERE a.LocationPath IS NOT NULL
    GROUP BY a.PrimaryLocationID, a.LocationPath
    ORDER BY SceneCount DESC, a.LocationPath;
END //

CREATE OR REPLACE PROCEDURE StoryBible_CharacterSummaries(IN ProjectID INT)
BEGIN
    SELECT ch.CharacterName, COUNT(a.SceneID) AS SceneCount,
           SUBSTRING_INDEX(GROUP_CONCAT(a.SceneLabel ORDER BY a.StoryIndex SEPARATOR '\n'), '\n', 1) AS FirstSceneLabel,
           SUBSTRING_INDEX(GROUP_CONCAT(a.SceneLabel ORDER BY a.StoryIndex DESC SEPARATOR '\n'), '\n', 1) AS LastSceneLabel
    FROM Characters ch
    LEFT JOIN SceneCharacterRows a ON a.CharacterID = ch.CharacterID
    WHERE ch.ProjectID = ProjectID AND ch.IsArchived = 0
    GROUP BY ch.CharacterID, ch.CharacterName
    ORDER BY ch.CharacterName, ch.CharacterID;
END //

-- Threads of active plot lines, the most important first, each with its events in story order.
CREATE OR REPLACE PROCEDURE StoryBible_ThreadSummaries(IN ProjectID INT)
BEGIN
    SELECT t.ThreadTitle, ts.StatusName AS ThreadStatusName, t.Importance,
           GROUP_CONCAT(CONCAT(et.TypeName, ': ', e.EventTitle, ' (', o.SceneLabel, ')') ORDER BY o.StoryIndex, e.ThreadEventID SEPARATOR '; ') AS EventHistory
    FROM PlotThreads t
    JOIN PlotLines l ON l.PlotLineID = t.PlotLineID
    JOIN ThreadStatuses ts ON ts.ThreadStatusID = t.ThreadStatusID
    LEFT JOIN ThreadEvents e ON e.PlotThreadID = t.PlotThreadID
    LEFT JOIN ThreadEventTypes et ON et.ThreadEventTypeID = e.ThreadEventTypeID
    LEFT JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
    WHERE l.ProjectID = ProjectID AND l.IsArchived = 0 AND t.IsArchived = 0
    GROUP BY t.PlotThreadID, t.ThreadTitle, ts.StatusName, t.Importance
    ORDER BY t.Importance DESC, t.ThreadTitle, t.PlotThreadID;
END //

CREATE OR REPLACE PROCEDURE StoryBible_AssetSummaries(IN ProjectID INT)
BEGIN
    SELECT sa.AssetName, k.KindName, st.StateName AS CurrentStateName,
           GROUP_CONCAT(CONCAT(et.TypeName, ': ', e.EventTitle, ' (', o.SceneLabel, ')') ORDER BY o.StoryIndex, e.AssetEventID SEPARATOR '; ') AS EventHistory
    FROM StoryAssets sa
    JOIN AssetKinds k ON k.AssetKindID = sa.AssetKindID
    LEFT JOIN AssetStates st ON st.AssetStateID = sa.CurrentStateID
    LEFT JOIN AssetEvents e ON e.StoryAssetID = sa.StoryAssetID
    LEFT JOIN AssetEventTypes et ON et.AssetEventTypeID = e.AssetEventTypeID
    LEFT JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
    WHERE sa.ProjectID = ProjectID AND sa.IsArchived = 0
    GROUP BY sa.StoryAssetID, sa.AssetName, k.KindName, st.StateName
    ORDER BY sa.AssetName, sa.StoryAssetID;
END //

-- Each relationship with its starting state and its current state, which is that of its last
-- event in story order.
CREATE OR REPLACE PROCEDURE StoryBible_RelationshipSummaries(IN ProjectID INT)
BEGIN
    SELECT r.CharacterAName, r.CharacterBName, r.RelationshipCategoryName, r.RelationshipTypeName,
           r.InitialRelationshipStateName AS InitialStateName, r.InitialIntensity, cur.RelationshipStateName AS CurrentStateName,
           cur.Intensity AS CurrentIntensity,
           (SELECT GROUP_CONCAT(CONCAT(e.RelationshipStateName, COALESCE(CONCAT(' (', e.Intensity, ')'), ''), ' in ', e.SceneLabel)
                                ORDER BY e.StoryIndex, e.CreatedDate, e.RelationshipEventID SEPARATOR '; ')
            FROM RelationshipEventRows e WHERE e.CharacterRelationshipID = r.CharacterRelationshipID) AS EventHistory
    FROM RelationshipRows r
    LEFT JOIN (
        SELECT e.CharacterRelationshipID, e.RelationshipStateName, e.Intensity,
               ROW_NUMBER() OVER (PARTITION BY e.CharacterRelationshipID ORDER BY e.StoryIndex DESC, e.CreatedDate DESC, e.RelationshipEventID DESC) AS Position
        FROM RelationshipEventRows e
    ) cur ON cur.CharacterRelationshipID = r.CharacterRelationshipID AND cur.Position = 1
    WHERE r.ProjectID = ProjectID
    ORDER BY r.CharacterAName, r.CharacterBName, r.CharacterRelationshipID;
END //

-- Each location with the scenes set there, the characters seen there (in a scene set there, or at,
-- entering from or leaving to it) and the assets kept or placed there.
CREATE OR REPLACE PROCEDURE StoryBible_LocationSummaries(IN ProjectID INT)
BEGIN
    SELECT lp.LocationPath,
           (SELECT COUNT(*) FROM SceneStoryOrder o JOIN Scenes s ON s.SceneID = o.SceneID
            WHERE s.PrimaryLocationID = lp.LocationID) AS SceneCount,
           (SELECT COUNT(DISTINCT a.CharacterID) FROM SceneCharacterRows a JOIN Scenes s ON s.SceneID = a.SceneID
            WHERE lp.LocationID IN (a.LocationID, a.EntryLocationID, a.ExitLocationID, s.PrimaryLocationID)) AS CharacterCount,
           (SELECT COUNT(DISTINCT sa.StoryAssetID) FROM StoryAssets sa
            LEFT JOIN SceneAssetLocations x ON x.StoryAssetID = sa.StoryAssetID
            WHERE sa.IsArchived = 0 AND lp.LocationID IN (sa.CurrentLocationID, x.LocationID)) AS AssetCount
    FROM LocationPaths lp
    WHERE lp.ProjectID = ProjectID
    ORDER BY lp.LocationPath;
END //

-- The active scenes of a project or of a chapter in story order, as the timeline summaries show them.
CREATE OR REPLACE PROCEDURE SceneSummary_List(IN ProjectID INT, IN ChapterID INT)
BEGIN
    SELECT r.BookID, r.BookTitle, r.ChapterNumber, r.SceneNumber, r.SceneTitle, r.PovCharacterName, r.LocationPath,
           r.RevisionStatusName, r.Summary
    FROM SceneSummaryRows r
    WHERE (ProjectID IS NULL OR r.ProjectID = ProjectID) AND (ChapterID IS NULL OR r.ChapterID = ChapterID)
    ORDER BY r.StoryIndex;
END //

CREATE OR REPLACE PROCEDURE StoryBible_TimelineSummary(IN ProjectID INT)
BEGIN
    CALL SceneSummary_List(ProjectID, NULL);
END //

-- What is still open: unresolved plot threads and story assets, open warnings, blocked scenes and
-- unresolved question notes.
CREATE OR REPLACE PROCEDURE StoryBible_OpenQuestions(IN ProjectID INT)
BEGIN
    SELECT x.Category, x.Title, x.Detail
    FROM (
        SELECT 1 AS SortOrder, 'Plot thread' AS Category, t.ThreadTitle AS Title,
               CONCAT_WS(': ', ts.StatusName, t.Summary) AS Detail, 0 AS Position
        FROM PlotThreads t
        JOIN PlotLines l ON l.PlotLineID = t.PlotLineID AND l.IsArchived = 0
        JOIN ThreadStatuses ts ON ts.ThreadStatusID = t.ThreadStatusID
        WHERE l.ProjectID = ProjectID AND t.IsArchived = 0 AND ts.StatusName NOT IN ('Resolved', 'Abandoned')
        UNION ALL
        SELECT 2, 'Story asset', sa.AssetName, sa.Description, 0
        FROM StoryAssets sa
        WHERE sa.ProjectID = ProjectID AND sa.IsArchived = 0 AND sa.IsResolved = 0
        UNION ALL
        SELECT 3, 'Warning', wt.TypeName, w.Message, r.StoryIndex
        FROM SceneSummaryRows r
        JOIN ContinuityWarnings w ON w.SceneID = r.SceneID AND w.IsActive = 1 AND w.IsDismissed = 0 AND w.IsIntentional = 0
        JOIN WarningTypes wt ON wt.WarningTypeID = w.WarningTypeID
        WHERE r.ProjectID = ProjectID
        UNION ALL
        SELECT 4, 'Blocked scene', r.SceneLabel, r.BlockedReason, r.StoryIndex
        FROM SceneSummaryRows r
        WHERE r.ProjectID = ProjectID AND r.IsBlocked = 1
        UNION ALL
        SELECT 5, 'Question', COALESCE(n.NoteTitle, r.SceneLabel), n.NoteText, r.StoryIndex
        FROM SceneSummaryRows r
        JOIN SceneNotes n ON n.SceneID = r.SceneID AND n.IsResolved = 0
        JOIN SceneNoteTypes nt ON nt.SceneNoteTypeID = n.SceneNoteTypeID AND nt.TypeName = 'Question'
        WHERE r.ProjectID = ProjectID
    ) x
    ORDER BY x.SortOrder, x.Position, x.Title;
END //

-- Scenes and chapters by revision status, scenes by draft status, and the words written.
CREATE OR REPLACE PROCEDURE StoryBible_RevisionProgress(IN ProjectID INT)
BEGIN
    DECLARE v_SceneCount INT DEFAULT (SELECT COUNT(*) FROM SceneStoryOrder o WHERE o.ProjectID = ProjectID);
    DECLARE v_ChapterCount INT DEFAULT (
        SELECT COUNT(*) FROM Chapters c JOIN Books b ON b.BookID = c.BookID
        WHERE b.ProjectID = ProjectID AND b.IsArchived = 0 AND c.IsArchived = 0);

    SELECT x.GroupName, x.ItemCount, x.Detail
    FROM (
        SELECT 1 AS SortOrder, rs.SortOrder AS Position, CONCAT('Scenes ', LOWER(rs.StatusName)) AS GroupName,
               COUNT(*) AS ItemCount, CONCAT('of ', v_SceneCount) AS Detail
        FROM SceneSummaryRows r JOIN RevisionStatuses rs ON rs.StatusName = r.RevisionStatusName
        WHERE r.ProjectID = ProjectID
        GROUP BY rs.RevisionStatusID, rs.StatusName, rs.SortOrder
        UNION ALL
        SELECT 2, rs.SortOrder, CONCAT('Chapters ', LOWER(rs.StatusName)), COUNT(*), CONCAT('of ', v_ChapterCount)
        FROM Chapters c
        JOIN Books b ON b.BookID = c.BookID
        JOIN RevisionStatuses rs ON rs.RevisionStatusID = c.RevisionStatusID
        WHERE b.ProjectID = ProjectID AND b.IsArchived = 0 AND c.IsArchived = 0
        GROUP BY rs.RevisionStatusID, rs.StatusName, rs.SortOrder
        UNION ALL
        SELECT 3, 0, CONCAT('Draft status ', r.DraftStatus), COUNT(*), CONCAT('of ', v_SceneCount)
        FROM SceneSummaryRows r
        WHERE r.ProjectID = ProjectID
        GROUP BY r.DraftStatus
        UNION ALL
        SELECT 4, 0, 'Words written', COALESCE(SUM(r.ActualWordCount), 0), CONCAT('of ', COALESCE(SUM(r.EstimatedWordCount), 0), ' estimated')
        FROM SceneSummaryRows r
        WHERE r.ProjectID = ProjectID
    ) x
    ORDER BY x.SortOrder, x.Position, x.GroupName;
END //

-- Scenes, characters, locations, story assets, plot threads and scene notes of the project whose
-- names or text hold the search text; blank text finds nothing.
CREATE OR REPLACE PROCEDURE StoryBible_Search(IN ProjectID INT, IN SearchText VARCHAR(500))
BEGIN
    DECLARE v_Pattern VARCHAR(510) DEFAULT CONCAT('%', TRIM(SearchText), '%');

    SELECT x.ResultType, x.Title, x.Detail
    FROM (
        SELECT 1 AS SortOrder, 'Scene' AS ResultType, r.SceneLabel AS Title, r.Summary AS Detail, r.StoryIndex AS Position
        FROM SceneSummaryRows r JOIN Scenes s ON s.SceneID = r.SceneID
        WHERE r.ProjectID = ProjectID
          AND CONCAT_WS(' ', s.SceneTitle, s.Summary, s.ScenePurposeNotes, s.SceneOutcomeNotes, s.RelativeTimeText) LIKE v_Pattern
        UNION ALL
        SELECT 2, 'Character', ch.CharacterName, ch.DefaultDescription, 0
        FROM Characters ch
        WHERE ch.ProjectID = ProjectID AND ch.IsArchived = 0
          AND CONCAT_WS(' ', ch.CharacterName, ch.ShortName, ch.DefaultDescription) LIKE v_Pattern
        UNION ALL
        SELECT 3, 'Location', lp.LocationPath, l.Description, 0
        FROM LocationPaths lp JOIN Locations l ON l.LocationID = lp.LocationID
        WHERE lp.ProjectID = ProjectID AND CONCAT_WS(' ', l.LocationName, l.Description) LIKE v_Pattern
        UNION ALL
        SELECT 4, 'Story asset', sa.AssetName, sa.Description, 0
        FROM StoryAssets sa
        WHERE sa.ProjectID = ProjectID AND sa.IsArchived = 0 AND CONCAT_WS(' ', sa.AssetName, sa.Description) LIKE v_Pattern
        UNION ALL
        SELECT 5, 'Plot thread', t.ThreadTitle, t.Summary, 0
        FROM PlotThreads t JOIN PlotLines l ON l.PlotLineID = t.PlotLineID AND l.IsArchived = 0
        WHERE l.ProjectID = ProjectID AND t.IsArchived = 0 AND CONCAT_WS(' ', t.ThreadTitle, t.Summary) LIKE v_Pattern
        UNION ALL
        SELECT 6, 'Scene note', COALESCE(n.NoteTitle, nt.TypeName), CONCAT(r.SceneLabel, ': ', n.NoteText), r.StoryIndex
        FROM SceneSummaryRows r
        JOIN SceneNotes n ON n.SceneID = r.SceneID
        JOIN SceneNoteTypes nt ON nt.SceneNoteTypeID = n.SceneNoteTypeID
        WHERE r.ProjectID = ProjectID AND CONCAT_WS(' ', n.NoteTitle, n.NoteText) LIKE v_Pattern
    ) x
    WHERE TRIM(SearchText) <> ''
    ORDER BY x.SortOrder, x.Position, x.Title;
END //

-- The story bible's eight sections, in the order ExportRepository reads them.
CREATE OR REPLACE PROCEDURE Export_StoryBible(IN ProjectId INT)
BEGIN
    CALL StoryBible_CharacterSummaries(ProjectId);
    CALL StoryBible_ThreadSummaries(ProjectId);
    CALL StoryBible_AssetSummaries(ProjectId);
    CALL StoryBible_RelationshipSummaries(ProjectId);
    CALL StoryBible_LocationSummaries(ProjectId);
    CALL StoryBible_TimelineSummary(ProjectId);
    CALL StoryBible_OpenQuestions(ProjectId);
    CALL StoryBible_RevisionProgress(ProjectId);
END //

CREATE OR REPLACE PROCEDURE Export_NarrativeTimeline(IN ProjectId INT)
BEGIN
    CALL StoryBible_TimelineSummary(ProjectId);
END //

CREATE OR REPLACE PROCEDURE Export_SearchResults(IN ProjectId INT, IN Query VARCHAR(500))
BEGIN
    CALL StoryBible_Search(ProjectId, Query);
END //

-- The character, their relationships, appearances and knowledge, their custody of assets, and
-- as brief items their attribute changes and custody, in story order.
CREATE OR REPLACE PROCEDURE Export_CharacterReference(IN CharacterId INT)
BEGIN
    CALL Character_Get(CharacterId);
    CALL Relationship_ListByCharacter(CharacterId);
    SELECT a.* FROM SceneCharacterRows a WHERE a.CharacterID = CharacterId ORDER BY a.StoryIndex;
    CALL CharacterKnowledge_ListByCharacter(CharacterId);

    CREATE OR REPLACE TEMPORARY TABLE CharacterCustody AS
    SELECT e.AssetCustodyEventID, e.StoryAssetID, e.SceneID, o.SceneLabel AS SceneTitle, e.AssetCustodyEventTypeID,
           e.Description, CONCAT(sa.AssetName, ' (', r.RoleName, ')') AS CustodianNames, o.StoryIndex
    FROM AssetCustodyEventCustodians cu
    JOIN AssetCustodyEvents e ON e.AssetCustodyEventID = cu.AssetCustodyEventID
    JOIN CustodyRoles r ON r.CustodyRoleID = cu.CustodyRoleID
    JOIN StoryAssets sa ON sa.StoryAssetID = e.StoryAssetID AND sa.IsArchived = 0
    JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
    WHERE cu.CharacterID = CharacterId;
    SELECT c.* FROM CharacterCustody c ORDER BY c.StoryIndex, c.AssetCustodyEventID;

    SELECT x.ItemType, x.Title, x.Status, x.Detail
    FROM (
        SELECT 1 AS SortOrder, 'Attribute changes' AS ItemType, CONCAT(t.TypeName, ': ', e.AttributeValue) AS Title,
               COALESCE(o.SceneLabel, 'Before the story') AS Status, e.Description AS Detail, COALESCE(o.StoryIndex, 0) AS Position
        FROM CharacterAttributeEvents e
        JOIN CharacterAttributeTypes t ON t.CharacterAttributeTypeID = e.CharacterAttributeTypeID
        LEFT JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
        WHERE e.CharacterID = CharacterId AND (e.SceneID IS NULL OR o.SceneID IS NOT NULL)
        UNION ALL
        SELECT 2, 'Custody', c.CustodianNames, t.TypeName, CONCAT_WS(': ', c.SceneTitle, c.Description), c.StoryIndex
        FROM CharacterCustody c
        JOIN AssetCustodyEventTypes t ON t.AssetCustodyEventTypeID = c.AssetCustodyEventTypeID
    ) x
    ORDER BY x.SortOrder, x.Position, x.Title;
END //

-- The header of a scene's briefs: where and when it happens and how far its writing has come.
CREATE OR REPLACE PROCEDURE ExportBrief_SceneHeader(IN SceneId INT)
BEGIN
    SELECT r.BookTitle, r.ChapterNumber, r.SceneNumber, r.SceneTitle, r.PovCharacterName, r.LocationPath,
           COALESCE(DATE_FORMAT(s.StartDateTime, '%Y-%m-%d %H:%i'), s.RelativeTimeText, 'Not set') AS TimeLabel,
           r.RevisionStatusName, r.DraftStatus, r.Priority, r.IsBlocked, r.BlockedReason, r.Summary, s.ScenePurposeNotes,
           s.SceneOutcomeNotes
    FROM SceneSummaryRows r
    JOIN Scenes s ON s.SceneID = r.SceneID
    WHERE r.SceneID = SceneId;
END //

-- What a scene holds: its characters, purposes, thread and asset events, dependencies, open
-- warnings, notes and checklist.
CREATE OR REPLACE PROCEDURE Export_SceneBrief(IN SceneId INT)
BEGIN
    CALL ExportBrief_SceneHeader(SceneId);

    SELECT x.ItemType, x.Title, x.Status, x.Detail
    FROM (
        SELECT 1 AS SortOrder, 'Characters' AS ItemType, a.CharacterName AS Title, a.RoleInSceneTypeName AS Status,
               NULLIF(CONCAT_WS('; ', a.EmotionalState, a.PhysicalCondition, a.AppearanceNotes), '') AS Detail,
               COALESCE(a.RoleSortOrder, 999) AS Position
        FROM SceneCharacterRows a WHERE a.SceneID = SceneId
        UNION ALL
        SELECT 2, 'Purposes', t.PurposeName, NULL, NULL, t.SortOrder
        FROM ScenePurposes p JOIN ScenePurposeTypes t ON t.ScenePurposeTypeID = p.ScenePurposeTypeID
        WHERE p.SceneID = SceneId
        UNION ALL
        SELECT 3, 'Plot threads', pt.ThreadTitle, et.TypeName, CONCAT_WS(': ', e.EventTitle, e.EventDescription), e.ThreadEventID
        FROM ThreadEvents e
        JOIN PlotThreads pt ON pt.PlotThreadID = e.PlotThreadID AND pt.IsArchived = 0
        JOIN ThreadEventTypes et ON et.ThreadEventTypeID = e.ThreadEventTypeID
        WHERE e.SceneID = SceneId
        UNION ALL
        SELECT 4, 'Story assets', sa.AssetName, et.TypeName, CONCAT_WS(': ', e.EventTitle, e.EventDescription), e.AssetEventID
        FROM AssetEvents e
        JOIN StoryAssets sa ON sa.StoryAssetID = e.StoryAssetID AND sa.IsArchived = 0
        JOIN AssetEventTypes et ON et.AssetEventTypeID = e.AssetEventTypeID
        WHERE e.SceneID = SceneId
        UNION ALL
        SELECT 5, 'Dependencies', IF(d.TargetSceneID = SceneId, CONCAT('Needs ', d.SourceSceneLabel), CONCAT('Needed by ', d.TargetSceneLabel)),
               d.TypeName, d.Description, d.SceneDependencyID
        FROM SceneDependencyDetails d WHERE SceneId IN (d.SourceSceneID, d.TargetSceneID)
        UNION ALL
        SELECT 6, 'Warnings', wt.TypeName, sv.SeverityName, w.Message, sv.SortOrder
        FROM ContinuityWarnings w
        JOIN WarningTypes wt ON wt.WarningTypeID = w.WarningTypeID
        JOIN WarningSeverities sv ON sv.WarningSeverityID = w.WarningSeverityID
        WHERE w.SceneID = SceneId AND w.IsActive = 1 AND w.IsDismissed = 0 AND w.IsIntentional = 0
        UNION ALL
        SELECT 7, 'Notes', COALESCE(n.NoteTitle, nt.TypeName), IF(n.IsResolved, 'Resolved', nt.TypeName), n.NoteText, n.SceneNoteID - 1000000 * n.IsPinned
        FROM SceneNotes n JOIN SceneNoteTypes nt ON nt.SceneNoteTypeID = n.SceneNoteTypeID
        WHERE n.SceneID = SceneId
        UNION ALL
        SELECT 8, 'Checklist', i.ItemText, IF(i.IsCompleted, 'Done', 'Open'), NULL, COALESCE(i.SortOrder, i.SceneChecklistItemID)
        FROM SceneChecklistItems i WHERE i.SceneID = SceneId
    ) x
    ORDER BY x.SortOrder, x.Position, x.Title;
END //

-- A brief for sitting down to write the scene: its workflow, the scenes before and after it, the
-- open checklist, the unresolved notes (pinned first), who is in it and what is attached.
CREATE OR REPLACE PROCEDURE Export_WriterSessionBrief(IN SceneId INT)
BEGIN
    CALL ExportBrief_SceneHeader(SceneId);

    SELECT x.ItemType, x.Title, x.Status, x.Detail
    FROM (
        SELECT 1 AS SortOrder, 'Workflow' AS ItemType, 'Progress' AS Title, r.DraftStatus AS Status,
               CONCAT_WS('; ', WorkflowProgress(r.ActualWordCount, r.EstimatedWordCount, r.ReadyFor, r.IsBlocked, r.BlockedReason),
                         CONCAT('last worked on ', DATE_FORMAT(r.LastWorkedOn, '%Y-%m-%d'))) AS Detail, 0 AS Position
        FROM SceneSummaryRows r WHERE r.SceneID = SceneId
        UNION ALL
        SELECT 2, IF(n.StoryIndex < o.StoryIndex, 'Previous scene', 'Next scene'), n.SceneLabel, NULL, s.Summary, n.StoryIndex
        FROM SceneStoryOrder o
        JOIN SceneStoryOrder n ON n.ProjectID = o.ProjectID AND n.StoryIndex IN (o.StoryIndex - 1, o.StoryIndex + 1)
        JOIN Scenes s ON s.SceneID = n.SceneID
        WHERE o.SceneID = SceneId
        UNION ALL
        SELECT 3, 'Open checklist', i.ItemText, NULL, NULL, COALESCE(i.SortOrder, i.SceneChecklistItemID)
        FROM SceneChecklistItems i WHERE i.SceneID = SceneId AND i.IsCompleted = 0
        UNION ALL
        SELECT 4, 'Notes', COALESCE(n.NoteTitle, nt.TypeName), IF(n.IsPinned, 'Pinned', nt.TypeName), n.NoteText, n.SceneNoteID - 1000000 * n.IsPinned
        FROM SceneNotes n JOIN SceneNoteTypes nt ON nt.SceneNoteTypeID = n.SceneNoteTypeID
        WHERE n.SceneID = SceneId AND n.IsResolved = 0
        UNION ALL
        SELECT 5, 'Characters', a.CharacterName, a.RoleInSceneTypeName, a.EmotionalState, COALESCE(a.RoleSortOrder, 999)
        FROM SceneCharacterRows a WHERE a.SceneID = SceneId
        UNION ALL
        SELECT 6, 'Attachments', a.Title, t.TypeName, COALESCE(a.ExternalUrl, a.FilePath), a.SceneAttachmentID
        FROM SceneAttachments a JOIN SceneAttachmentTypes t ON t.SceneAttachmentTypeID = a.SceneAttachmentTypeID
        WHERE a.SceneID = SceneId
    ) x
    ORDER BY x.SortOrder, x.Position, x.Title;
END //

-- The chapter with its goal, its scenes in order, and as brief items each scene's progress, the
-- characters who appear and the open warnings.
CREATE OR REPLACE PROCEDURE Export_ChapterBrief(IN ChapterId INT)
BEGIN
    SELECT b.BookTitle, CAST(c.ChapterNumber AS DOUBLE) AS ChapterNumber, c.ChapterTitle, rs.StatusName AS RevisionStatusName,
           c.Summary, g.GoalSummary, g.EmotionalGoal, g.ReaderTakeaway, g.MustInclude, g.RisksOrConcerns
    FROM Chapters c
    JOIN Books b ON b.BookID = c.BookID
    JOIN RevisionStatuses rs ON rs.RevisionStatusID = c.RevisionStatusID
    LEFT JOIN ChapterGoals g ON g.ChapterID = c.ChapterID
    WHERE c.ChapterID = ChapterId AND c.IsArchived = 0 AND b.IsArchived = 0;

    CALL SceneSummary_List(NULL, ChapterId);

    SELECT x.ItemType, x.Title, x.Status, x.Detail
    FROM (
        SELECT 1 AS SortOrder, 'Scene progress' AS ItemType, r.SceneLabel AS Title, r.DraftStatus AS Status,
               WorkflowProgress(r.ActualWordCount, r.EstimatedWordCount, r.ReadyFor, r.IsBlocked, r.BlockedReason) AS Detail,
               r.StoryIndex AS Position
        FROM SceneSummaryRows r WHERE r.ChapterID = ChapterId
        UNION ALL
        SELECT 2, 'Characters', a.CharacterName, NULL, CONCAT(COUNT(*), ' scene(s)'), MIN(a.StoryIndex)
        FROM SceneCharacterRows a JOIN Scenes s ON s.SceneID = a.SceneID
        WHERE s.ChapterID = ChapterId
        GROUP BY a.CharacterID, a.CharacterName
        UNION ALL
        SELECT 3, 'Warnings', wt.TypeName, sv.SeverityName, w.Message, r.StoryIndex
        FROM SceneSummaryRows r
        JOIN ContinuityWarnings w ON w.SceneID = r.SceneID AND w.IsActive = 1 AND w.IsDismissed = 0 AND w.IsIntentional = 0
        JOIN WarningTypes wt ON wt.WarningTypeID = w.WarningTypeID
        JOIN WarningSeverities sv ON sv.WarningSeverityID = w.WarningSeverityID
        WHERE r.ChapterID = ChapterId
    ) x
    ORDER BY x.SortOrder, x.Position, x.Title;
END //

-- The project's research: its scenes' research notes and every scene attachment, in story order.
CREATE OR REPLACE PROCEDURE Export_ResearchPack(IN ProjectId INT)
BEGIN
    SELECT x.BookTitle, x.ChapterNumber, x.SceneNumber, x.Topic, x.Title, x.Detail, x.Reference
    FROM (
        SELECT r.BookTitle, r.ChapterNumber, r.SceneNumber, r.StoryIndex, 1 AS SortOrder, 'Research note' AS Topic,
               COALESCE(n.NoteTitle, 'Note') AS Title, n.NoteText AS Detail, NULL AS Reference, n.SceneNoteID AS Position
        FROM SceneSummaryRows r
        JOIN SceneNotes n ON n.SceneID = r.SceneID
        JOIN SceneNoteTypes nt ON nt.SceneNoteTypeID = n.SceneNoteTypeID AND nt.TypeName = 'Research'
        WHERE r.ProjectID = ProjectId
        UNION ALL
        SELECT r.BookTitle, r.ChapterNumber, r.SceneNumber, r.StoryIndex, 2, t.TypeName, a.Title, a.Notes,
               COALESCE(a.ExternalUrl, a.FilePath), a.SceneAttachmentID
        FROM SceneSummaryRows r
        JOIN SceneAttachments a ON a.SceneID = r.SceneID
        JOIN SceneAttachmentTypes t ON t.SceneAttachmentTypeID = a.SceneAttachmentTypeID
        WHERE r.ProjectID = ProjectId
    ) x
    ORDER BY x.StoryIndex, x.SortOrder, x.Position;
END //

-- One item for each Phase 1 feature, passed once the project has rows of it.
CREATE OR REPLACE PROCEDURE Acceptance_Phase1Checklist(IN ProjectID INT)
BEGIN
    SELECT x.Area, x.CheckName, x.ItemCount > 0 AS IsPassed, CONCAT(x.ItemCount, ' ', x.Unit) AS Detail
    FROM (
        SELECT 1 AS SortOrder, 'Structure' AS Area, 'Books' AS CheckName, 'active book(s)' AS Unit,
               (SELECT COUNT(*) FROM Books b WHERE b.ProjectID = ProjectID AND b.IsArchived = 0) AS ItemCount
        UNION ALL
        SELECT 2, 'Structure', 'Chapters', 'active chapter(s)',
               (SELECT COUNT(*) FROM Chapters c JOIN Books b ON b.BookID = c.BookID
                WHERE b.ProjectID = ProjectID AND b.IsArchived = 0 AND c.IsArchived = 0)
        UNION ALL
        SELECT 3, 'Structure', 'Scenes', 'active scene(s)', (SELECT COUNT(*) FROM SceneStoryOrder o WHERE o.ProjectID = ProjectID)
        UNION ALL
        SELECT 4, 'Scene metrics', 'Metric values recorded', 'scene metric value(s)',
               (SELECT COUNT(*) FROM SceneMetricValues v JOIN SceneStoryOrder o ON o.SceneID = v.SceneID
                WHERE o.ProjectID = ProjectID AND v.Value IS NOT NULL)
        UNION ALL
        SELECT 5, 'Timeline', 'Timeline settings saved', 'saved setting(s)',
               (SELECT COUNT(*) FROM ProjectTimelineSettings t WHERE t.ProjectID = ProjectID)
        UNION ALL
        SELECT 6, 'Story elements', 'Characters', 'active character(s)',
               (SELECT COUNT(*) FROM Characters ch WHERE ch.ProjectID = ProjectID AND ch.IsArchived = 0)
        UNION ALL
        SELECT 7, 'Story elements', 'Locations', 'active location(s)',
               (SELECT COUNT(*) FROM Locations l WHERE l.ProjectID = ProjectID AND l.IsArchived = 0)
        UNION ALL
        SELECT 8, 'Story elements', 'Plot lines', 'active plot line(s)',
               (SELECT COUNT(*) FROM PlotLines l WHERE l.ProjectID = ProjectID AND l.IsArchived = 0)
        UNION ALL
        SELECT 9, 'Story elements', 'Story assets', 'active story asset(s)',
               (SELECT COUNT(*) FROM StoryAssets sa WHERE sa.ProjectID = ProjectID AND sa.IsArchived = 0)
        UNION ALL
        SELECT 10, 'Continuity', 'Validation run', 'completed validation run(s)',
               (SELECT COUNT(*) FROM ContinuityValidationRuns v WHERE v.ProjectID = ProjectID AND v.CompletedDate IS NOT NULL)
    ) x
    ORDER BY x.SortOrder;
END //

-- ---------------------------------------------------------------------------------------------
-- The scene editor: thread events, asset events and custody, where assets are placed; the
-- scene's writing workflow, notes, checklist and attachments
-- ---------------------------------------------------------------------------------------------

-- The scene's events on live threads of live plot lines, in plot line order.
CREATE OR REPLACE PROCEDURE ThreadEvent_ListByScene(IN SceneID INT)
BEGIN
    SELECT te.ThreadEventID, te.PlotThreadID, pt.ThreadTitle, te.SceneID, te.ThreadEventTypeID AS EventTypeID, te.EventTitle,
           te.EventDescription
    FROM ThreadEvents te
    JOIN PlotThreads pt ON pt.PlotThreadID = te.PlotThreadID AND pt.IsArchived = 0
    JOIN PlotLines pl ON pl.PlotLineID = pt.PlotLineID AND pl.IsArchived = 0
    WHERE te.SceneID = SceneID
    ORDER BY pl.SortOrder, pt.ThreadTitle, te.ThreadEventID;
END //

CREATE OR REPLACE PROCEDURE ThreadEvent_Save(
    IN ThreadEventID INT,
    IN PlotThreadID INT,
    IN SceneID INT,
    IN EventTypeID INT,
    IN EventTitle VARCHAR(200),
    IN EventDescription TEXT)
BEGIN
    DECLARE v_ThreadEventID INT DEFAULT ThreadEventID;

    IF v_ThreadEventID = 0 THEN
        INSERT INTO ThreadEvents (PlotThreadID, SceneID, ThreadEventTypeID, EventTitle, EventDescription)
        VALUES (PlotThreadID, SceneID, EventTypeID, EventTitle, EventDescription);
        SET v_ThreadEventID = LAST_INSERT_ID();
    ELSE
        UPDATE ThreadEvents te
        SET te.PlotThreadID = PlotThreadID, te.SceneID = SceneID, te.ThreadEventTypeID = EventTypeID,
            te.EventTitle = EventTitle, te.EventDescription = EventDescription
        WHERE te.ThreadEventID = v_ThreadEventID;
    END IF;

    SELECT v_ThreadEventID;
END //

CREATE OR REPLACE PROCEDURE ThreadEvent_Delete(IN ThreadEventID INT)
BEGIN
    DELETE te FROM ThreadEvents te WHERE te.ThreadEventID = ThreadEventID;
END //

-- The scene's events of live assets, with the state they move from and to.
CREATE OR REPLACE PROCEDURE AssetEvent_ListByScene(IN sceneId INT)
BEGIN
    SELECT e.AssetEventID, e.StoryAssetID, a.AssetName, e.SceneID, s.SceneTitle, e.AssetEventTypeID, e.FromStateID,
           fs.StateName AS FromStateName, e.ToStateID, ts.StateName AS ToStateName, e.EventTitle, e.EventDescription
    FROM AssetEvents e
    JOIN StoryAssets a ON a.StoryAssetID = e.StoryAssetID AND a.IsArchived = 0
    JOIN Scenes s ON s.SceneID = e.SceneID
    LEFT JOIN AssetStates fs ON fs.AssetStateID = e.FromStateID
    LEFT JOIN AssetStates ts ON ts.AssetStateID = e.ToStateID
    WHERE e.SceneID = sceneId
    ORDER BY a.AssetName, e.AssetEventID;
END //

CREATE OR REPLACE PROCEDURE AssetEvent_Save(
    IN assetEventId INT,
    IN storyAssetId INT,
    IN sceneId INT,
    IN assetEventTypeId INT,
    IN fromStateId INT,
    IN toStateId INT,
    IN eventTitle VARCHAR(200),
    IN eventDescription TEXT)
BEGIN
    DECLARE v_AssetEventID INT DEFAULT assetEventId;

    IF v_AssetEventID = 0 THEN
        INSERT INTO AssetEvents (StoryAssetID, SceneID, AssetEventTypeID, FromStateID, ToStateID, EventTitle, EventDescription)
        VALUES (storyAssetId, sceneId, assetEventTypeId, fromStateId, toStateId, eventTitle, eventDescription);
        SET v_AssetEventID = LAST_INSERT_ID();
    ELSE
        UPDATE AssetEvents e
        SET e.StoryAssetID = storyAssetId, e.SceneID = sceneId, e.AssetEventTypeID = assetEventTypeId,
            e.FromStateID = fromStateId, e.ToStateID = toStateId, e.EventTitle = eventTitle, e.EventDescription = eventDescription
        WHERE e.AssetEventID = v_AssetEventID;
    END IF;

    SELECT v_AssetEventID;
END //

CREATE OR REPLACE PROCEDURE AssetEvent_Delete(IN assetEventId INT)
BEGIN
    DELETE e FROM AssetEvents e WHERE e.AssetEventID = assetEventId;
END //

-- The dependencies that block the asset at the scene: the asset depends on a source asset whose
-- state at the scene (its latest state change up to the scene in story order, else its own
-- current state) is the dependency's blocked state. toStateId is not needed for that.
CREATE OR REPLACE PROCEDURE AssetDependency_CheckForEvent(IN storyAssetId INT, IN sceneId INT, IN toStateId INT)
BEGIN
    DECLARE v_StoryIndex INT DEFAULT (SELECT o.StoryIndex FROM SceneStoryOrder o WHERE o.SceneID = sceneId);

    SELECT d.AssetDependencyID,
           CONCAT(tgt.AssetName, ' depends on ', src.AssetName, ' (', t.TypeName, '), which is ', st.StateName, ' at this scene.') AS Message
    FROM AssetDependencies d
    JOIN StoryAssets tgt ON tgt.StoryAssetID = d.TargetAssetID
    JOIN StoryAssets src ON src.StoryAssetID = d.SourceAssetID AND src.IsArchived = 0
    JOIN AssetDependencyTypes t ON t.AssetDependencyTypeID = d.AssetDependencyTypeID
    JOIN AssetStates st ON st.AssetStateID = d.TargetBlockedStateID
    WHERE d.TargetAssetID = storyAssetId
      AND d.TargetBlockedStateID = COALESCE(
          (SELECT e.ToStateID
           FROM AssetEvents e
           JOIN SceneStoryOrder o ON o.SceneID = e.SceneID
           WHERE e.StoryAssetID = d.SourceAssetID AND e.ToStateID IS NOT NULL AND o.StoryIndex <= v_StoryIndex
           ORDER BY o.StoryIndex DESC, e.AssetEventID DESC
           LIMIT 1),
          src.CurrentStateID)
    ORDER BY d.AssetDependencyID;
END //

-- The scene's custody events of live assets, with their custodians.
CREATE OR REPLACE PROCEDURE AssetCustodyEvent_ListByScene(IN sceneId INT)
BEGIN
    SELECT e.AssetCustodyEventID, e.StoryAssetID, a.AssetName, e.SceneID, e.AssetCustodyEventTypeID, t.TypeName AS EventTypeName,
           e.Description,
           CustodianNames(e.AssetCustodyEventID) AS CustodianNames
    FROM AssetCustodyEvents e
    JOIN StoryAssets a ON a.StoryAssetID = e.StoryAssetID AND a.IsArchived = 0
    JOIN AssetCustodyEventTypes t ON t.AssetCustodyEventTypeID = e.AssetCustodyEventTypeID
    WHERE e.SceneID = sceneId
    ORDER BY a.AssetName, e.AssetCustodyEventID;
END //

-- Saves the event, then writes its custodians afresh: one row for each character id in the
-- comma-separated custodianCharacterIds and one for each name in the comma-separated
-- custodianNames, all in the one custody role.
CREATE OR REPLACE PROCEDURE AssetCustodyEvent_Save(
    IN assetCustodyEventId INT,
    IN storyAssetId INT,
    IN sceneId INT,
    IN assetCustodyEventTypeId INT,
    IN description TEXT,
    IN custodianNames TEXT,
    IN custodianCharacterIds TEXT,
    IN custodyRoleId INT)
BEGIN
    DECLARE v_AssetCustodyEventID INT DEFAULT assetCustodyEventId;
    DECLARE v_Rest TEXT DEFAULT COALESCE(custodianNames, '');
    DECLARE v_Name VARCHAR(200);

    IF v_AssetCustodyEventID = 0 THEN
        INSERT INTO AssetCustodyEvents (StoryAssetID, SceneID, AssetCustodyEventTypeID, Description)
        VALUES (storyAssetId, sceneId, assetCustodyEventTypeId, description);
        SET v_AssetCustodyEventID = LAST_INSERT_ID();
    ELSE
        UPDATE AssetCustodyEvents e
        SET e.StoryAssetID = storyAssetId, e.SceneID = sceneId, e.AssetCustodyEventTypeID = assetCustodyEventTypeId,
            e.Description = description
        WHERE e.AssetCustodyEventID = v_AssetCustodyEventID;
        DELETE cu FROM AssetCustodyEventCustodians cu WHERE cu.AssetCustodyEventID = v_AssetCustodyEventID;
    END IF;

    INSERT INTO AssetCustodyEventCustodians (AssetCustodyEventID, CharacterID, CustodyRoleID)
    SELECT v_AssetCustodyEventID, ch.CharacterID, custodyRoleId
    FROM Characters ch
    WHERE FIND_IN_SET(ch.CharacterID, custodianCharacterIds) > 0
    ORDER BY ch.CharacterName;

    WHILE v_Rest <> '' DO
        SET v_Name = TRIM(SUBSTRING_INDEX(v_Rest, ',', 1));
        SET v_Rest = IF(LOCATE(',', v_Rest) > 0, SUBSTRING(v_Rest, LOCATE(',', v_Rest) + 1), '');
        IF v_Name <> '' THEN
            INSERT INTO AssetCustodyEventCustodians (AssetCustodyEventID, CustodianName, CustodyRoleID)
            VALUES (v_AssetCustodyEventID, v_Name, custodyRoleId);
        END IF;
    END WHILE;

    SELECT v_AssetCustodyEventID;
END //

-- The custodians go with the event.
CREATE OR REPLACE PROCEDURE AssetCustodyEvent_Delete(IN assetCustodyEventId INT)
BEGIN
    DELETE e FROM AssetCustodyEvents e WHERE e.AssetCustodyEventID = assetCustodyEventId;
END //

-- Where live assets are placed in the scene.
CREATE OR REPLACE PROCEDURE SceneAssetLocation_ListByScene(IN SceneID INT)
BEGIN
    SELECT sal.SceneAssetLocationID, sal.SceneID, s.SceneTitle, sal.StoryAssetID, a.AssetName, sal.LocationID, l.LocationName,
           sal.Description
    FROM SceneAssetLocations sal
    JOIN StoryAssets a ON a.StoryAssetID = sal.StoryAssetID AND a.IsArchived = 0
    JOIN Scenes s ON s.SceneID = sal.SceneID
    JOIN Locations l ON l.LocationID = sal.LocationID
    WHERE sal.SceneID = SceneID
    ORDER BY a.AssetName, sal.SceneAssetLocationID;
END //

-- With UpdateCurrentLocation set, the asset's current location becomes the placement's location.
CREATE OR REPLACE PROCEDURE SceneAssetLocation_Save(
    IN SceneAssetLocationID INT,
    IN SceneID INT,
    IN StoryAssetID INT,
    IN LocationID INT,
    IN Description TEXT,
    IN UpdateCurrentLocation TINYINT(1))
BEGIN
    DECLARE v_SceneAssetLocationID INT DEFAULT SceneAssetLocationID;

    IF v_SceneAssetLocationID = 0 THEN
        INSERT INTO SceneAssetLocations (SceneID, StoryAssetID, LocationID, Description)
        VALUES (SceneID, StoryAssetID, LocationID, Description);
        SET v_SceneAssetLocationID = LAST_INSERT_ID();
    ELSE
        UPDATE SceneAssetLocations sal
        SET sal.SceneID = SceneID, sal.StoryAssetID = StoryAssetID, sal.LocationID = LocationID, sal.Description = Description
        WHERE sal.SceneAssetLocationID = v_SceneAssetLocationID;
    END IF;

    IF UpdateCurrentLocation = 1 THEN
        UPDATE StoryAssets a SET a.CurrentLocationID = LocationID WHERE a.StoryAssetID = StoryAssetID;
    END IF;

    SELECT v_SceneAssetLocationID;
END //

CREATE OR REPLACE PROCEDURE SceneAssetLocation_Delete(IN SceneAssetLocationID INT)
BEGIN
    DELETE sal FROM SceneAssetLocations sal WHERE sal.SceneAssetLocationID = SceneAssetLocationID;
END //

CREATE OR REPLACE PROCEDURE SceneNoteType_List()
BEGIN
    SELECT t.SceneNoteTypeID, t.TypeName FROM SceneNoteTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
END //

CREATE OR REPLACE PROCEDURE SceneAttachmentType_List()
BEGIN
    SELECT t.SceneAttachmentTypeID, t.TypeName FROM SceneAttachmentTypes t WHERE t.IsActive = 1 ORDER BY t.SortOrder;
END //

-- One row for any scene: its stored workflow, or the defaults of a scene not yet worked on.
CREATE OR REPLACE PROCEDURE SceneWorkflow_Get(IN SceneID INT)
BEGIN
    SELECT SceneID AS SceneID, COALESCE(w.DraftStatus, 'Planned') AS DraftStatus, w.EstimatedWordCount, w.ActualWordCount,
           w.DraftedDate, w.LastWorkedOn, COALESCE(w.ReadyForDraft, 0) AS ReadyForDraft,
           COALESCE(w.ReadyForRevision, 0) AS ReadyForRevision, COALESCE(w.ReadyForPolish, 0) AS ReadyForPolish,
           COALESCE(w.IsBlocked, 0) AS IsBlocked, w.BlockedReason, w.Priority
    FROM (SELECT 1 AS One) d
    LEFT JOIN SceneWorkflows w ON w.SceneID = SceneID;
END //

CREATE OR REPLACE PROCEDURE SceneWorkflow_Save(
    IN SceneID INT,
    IN DraftStatus VARCHAR(30),
    IN EstimatedWordCount INT,
    IN ActualWordCount INT,
    IN DraftedDate DATE,
    IN LastWorkedOn DATETIME,
    IN ReadyForDraft TINYINT(1),
    IN ReadyForRevision TINYINT(1),
    IN ReadyForPolish TINYINT(1),
    IN IsBlocked TINYINT(1),
    IN BlockedReason VARCHAR(500),
    IN Priority INT)
BEGIN
    INSERT INTO SceneWorkflows (SceneID, DraftStatus, EstimatedWordCount, ActualWordCount, DraftedDate, LastWorkedOn, ReadyForDraft,
                                ReadyForRevision, ReadyForPolish, IsBlocked, BlockedReason, Priority, UpdatedDate)
    VALUES (SceneID, COALESCE(DraftStatus, 'Planned'), EstimatedWordCount, ActualWordCount, DraftedDate, LastWorkedOn, ReadyForDraft,
            ReadyForRevision, ReadyForPolish, IsBlocked, BlockedReason, Priority, UTC_TIMESTAMP(6))
    ON DUPLICATE KEY UPDATE
        DraftStatus = VALUES(DraftStatus), EstimatedWordCount = VALUES(EstimatedWordCount), ActualWordCount = VALUES(ActualWordCount),
        DraftedDate = VALUES(DraftedDate), LastWorkedOn = VALUES(LastWorkedOn), ReadyForDraft = VALUES(ReadyForDraft),
        ReadyForRevision = VALUES(ReadyForRevision), ReadyForPolish = VALUES(ReadyForPolish), IsBlocked = VALUES(IsBlocked),
        BlockedReason = VALUES(BlockedReason), Priority = VALUES(Priority), UpdatedDate = VALUES(UpdatedDate);
END //

-- Pinned notes first, then in their order.
CREATE OR REPLACE PROCEDURE SceneNote_ListByScene(IN SceneID INT)
BEGIN
    SELECT n.SceneNoteID, n.SceneID, n.SceneNoteTypeID, n.NoteTitle, n.NoteText, n.SortOrder, n.IsPinned, n.IsResolved
    FROM SceneNotes n
    WHERE n.SceneID = SceneID
    ORDER BY n.IsPinned DESC, n.SortOrder, n.SceneNoteID;
END //

-- A new note without a sort order goes after the scene's last note; an update without one keeps
-- its place.
CREATE OR REPLACE PROCEDURE SceneNote_Save(
    IN SceneNoteID INT,
    IN SceneID INT,
    IN SceneNoteTypeID INT,
    IN NoteTitle VARCHAR(200),
    IN NoteText TEXT,
    IN SortOrder INT,
    IN IsPinned TINYINT(1),
    IN IsResolved TINYINT(1))
BEGIN
    DECLARE v_SceneNoteID INT DEFAULT SceneNoteID;

    IF v_SceneNoteID = 0 THEN
        INSERT INTO SceneNotes (SceneID, SceneNoteTypeID, NoteTitle, NoteText, SortOrder, IsPinned, IsResolved)
        VALUES (SceneID, SceneNoteTypeID, NoteTitle, NoteText,
                COALESCE(SortOrder, (SELECT COALESCE(MAX(n.SortOrder), 0) + 1 FROM SceneNotes n WHERE n.SceneID = SceneID)),
                IsPinned, IsResolved);
        SET v_SceneNoteID = LAST_INSERT_ID();
    ELSE
        UPDATE SceneNotes n
        SET n.SceneNoteTypeID = SceneNoteTypeID, n.NoteTitle = NoteTitle, n.NoteText = NoteText,
            n.SortOrder = COALESCE(SortOrder, n.SortOrder), n.IsPinned = IsPinned, n.IsResolved = IsResolved,
            n.UpdatedDate = UTC_TIMESTAMP(6)
        WHERE n.SceneNoteID = v_SceneNoteID;
    END IF;

    SELECT v_SceneNoteID;
END //

CREATE OR REPLACE PROCEDURE SceneNote_Delete(IN SceneNoteID INT)
BEGIN
    DELETE n FROM SceneNotes n WHERE n.SceneNoteID = SceneNoteID;
END //

CREATE OR REPLACE PROCEDURE SceneChecklist_ListByScene(IN SceneID INT)
BEGIN
    SELECT i.SceneChecklistItemID, i.SceneID, i.ItemText, i.IsCompleted, i.SortOrder
    FROM SceneChecklistItems i
    WHERE i.SceneID = SceneID
    ORDER BY i.SortOrder, i.SceneChecklistItemID;
END //

-- A new item without a sort order goes last; an update without one keeps its place.
CREATE OR REPLACE PROCEDURE SceneChecklist_Save(
    IN SceneChecklistItemID INT,
    IN SceneID INT,
    IN ItemText VARCHAR(500),
    IN IsCompleted TINYINT(1),
    IN SortOrder INT)
BEGIN
    DECLARE v_SceneChecklistItemID INT DEFAULT SceneChecklistItemID;

    IF v_SceneChecklistItemID = 0 THEN
        INSERT INTO SceneChecklistItems (SceneID, ItemText, IsCompleted, SortOrder)
        VALUES (SceneID, ItemText, IsCompleted,
                COALESCE(SortOrder, (SELECT COALESCE(MAX(i.SortOrder), 0) + 1 FROM SceneChecklistItems i WHERE i.SceneID = SceneID)));
        SET v_SceneChecklistItemID = LAST_INSERT_ID();
    ELSE
        UPDATE SceneChecklistItems i
        SET i.ItemText = ItemText, i.IsCompleted = IsCompleted, i.SortOrder = COALESCE(SortOrder, i.SortOrder)
        WHERE i.SceneChecklistItemID = v_SceneChecklistItemID;
    END IF;

    SELECT v_SceneChecklistItemID;
END //

CREATE OR REPLACE PROCEDURE SceneChecklist_Delete(IN SceneChecklistItemID INT)
BEGIN
    DELETE i FROM SceneChecklistItems i WHERE i.SceneChecklistItemID = SceneChecklistItemID;
END //

CREATE OR REPLACE PROCEDURE SceneAttachment_ListByScene(IN SceneID INT)
BEGIN
    SELECT a.SceneAttachmentID, a.SceneID, a.SceneAttachmentTypeID, a.Title, a.FilePath, a.ExternalUrl, a.Notes
    FROM SceneAttachments a
    WHERE a.SceneID = SceneID
    ORDER BY a.CreatedDate, a.SceneAttachmentID;
END //

CREATE OR REPLACE PROCEDURE SceneAttachment_Save(
    IN SceneAttachmentID INT,
    IN SceneID INT,
    IN SceneAttachmentTypeID INT,
    IN Title VARCHAR(200),
    IN FilePath VARCHAR(500),
    IN ExternalUrl VARCHAR(1000),
    IN Notes TEXT)
BEGIN
    DECLARE v_SceneAttachmentID INT DEFAULT SceneAttachmentID;

    IF v_SceneAttachmentID = 0 THEN
        INSERT INTO SceneAttachments (SceneID, SceneAttachmentTypeID, Title, FilePath, ExternalUrl, Notes)
        VALUES (SceneID, SceneAttachmentTypeID, Title, FilePath, ExternalUrl, Notes);
        SET v_SceneAttachmentID = LAST_INSERT_ID();
    ELSE
        UPDATE SceneAttachments a
        SET a.SceneAttachmentTypeID = SceneAttachmentTypeID, a.Title = Title, a.FilePath = FilePath, a.ExternalUrl = ExternalUrl,
            a.Notes = Notes
        WHERE a.SceneAttachmentID = v_SceneAttachmentID;
    END IF;

    SELECT v_SceneAttachmentID;
END //

CREATE OR REPLACE PROCEDURE SceneAttachment_Delete(IN SceneAttachmentID INT)
BEGIN
    DELETE a FROM SceneAttachments a WHERE a.SceneAttachmentID = SceneAttachmentID;
END //

DELIMITER ;
