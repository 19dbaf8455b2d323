-- Schema of MyDbContext: tables and columns as EF Core names them.
CREATE TABLE "UnitTypes" ("Id" serial PRIMARY KEY, "RevitType" text);
CREATE TABLE "Parameters" ("Id" serial PRIMARY KEY, "Guid" text,
    "UnitTypeId" integer REFERENCES "UnitTypes" ("Id"));
CREATE TABLE "LightWallInfos" ("Id" serial PRIMARY KEY, "Name" text, "TypeName" text,
    "WallThincnkness" integer NOT NULL, "NoiseIndex" integer NOT NULL,
    "EI" double precision NOT NULL, "FireClass" double precision NOT NULL);
CREATE TABLE "WallInfos" ("Id" serial PRIMARY KEY, "Name" text, "TypeName" text,
    "WallThickness" integer NOT NULL, "MaterialType" text);
CREATE TABLE "CellingInfos" ("Id" serial PRIMARY KEY, "Name" text, "TypeName" text,
    "IsolationThickness" integer NOT NULL, "SheetsCount" integer NOT NULL);
CREATE TABLE "FloorInfos" ("Id" serial PRIMARY KEY, "Name" text, "TypeName" text,
    "NoiseIndex" double precision NOT NULL, "NoiseIndex1" double precision NOT NULL,
    "NoiseIndex2" double precision NOT NULL);
CREATE TABLE "DraftingViewInfos" ("Id" serial PRIMARY KEY, "Name" text, "TypeName" text,
    "FullName" text, "WallName" text);
CREATE TABLE "Consumptions" ("Id" serial PRIMARY KEY, "LightWallId" integer NOT NULL,
    "WallThickness" integer NOT NULL, "ParameterId" integer NOT NULL, "Value" double precision NOT NULL);
CREATE TABLE "HeightToStep" ("Id" serial PRIMARY KEY, "WallId" integer NOT NULL,
    "Height" double precision NOT NULL, "Step" integer NOT NULL);
