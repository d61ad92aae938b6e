-- The journal database. Dates are DateTime ticks.
CREATE TABLE [Periods] (
    [id] integer PRIMARY KEY NOT NULL,
    [date_started] integer NOT NULL,
    [date_ended] integer NOT NULL,
    [user] nvarchar(96) NOT NULL
);

CREATE TABLE [JournalEntries] (
    [id] integer PRIMARY KEY NOT NULL,
    [image_name] nvarchar(260) NOT NULL,
    [window_caption] nvarchar(512) NOT NULL,
    [date_started] integer NOT NULL,
    [date_ended] integer NOT NULL,
    [period_id] integer NOT NULL,
    [user] nvarchar(96) NOT NULL
);

CREATE TABLE [JournalEntries_Tags] (
    [id] integer PRIMARY KEY NOT NULL,
    [journal_entry_id] integer NOT NULL,
    [tag_id] integer NOT NULL
);

CREATE TABLE [Tags] (
    [id] integer PRIMARY KEY NOT NULL,
    [label] nvarchar(150) NOT NULL,
    [user] nvarchar(96) NOT NULL
);
