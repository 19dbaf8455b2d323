-- A few rows per table: enough for each tab to list types and for ConsumptionCmd to fill walls.
INSERT INTO "UnitTypes" ("Id", "RevitType") VALUES (1, 'DUT_METERS'), (2, 'DUT_SQUARE_METERS');
INSERT INTO "Parameters" ("Id", "Guid", "UnitTypeId") VALUES
    (1, '5b0e1c2a-7f3d-4c1e-9a2b-000000000001', 1),
    (2, '5b0e1c2a-7f3d-4c1e-9a2b-000000000002', 1),
    (3, '5b0e1c2a-7f3d-4c1e-9a2b-000000000003', 2),
    (4, '5b0e1c2a-7f3d-4c1e-9a2b-000000000004', NULL);
INSERT INTO "LightWallInfos" ("Id", "Name", "TypeName", "WallThincnkness", "NoiseIndex", "EI", "FireClass") VALUES
    (1, 'W-1.1', 'LV_Перегородка_100', 100, 47, 60, 0),
    (2, 'W-1.2', 'LV_Перегородка_125', 125, 52, 90.3, 1.5);
INSERT INTO "WallInfos" ("Id", "Name", "TypeName", "WallThickness", "MaterialType") VALUES
    (1, 'B-2.1', 'LV_Стена_Блок_200', 200, 'Блоки'),
    (2, 'B-3.1', 'LV_Стена_Кирпич_250', 250, 'Кирпич');
INSERT INTO "CellingInfos" ("Id", "Name", "TypeName", "IsolationThickness", "SheetsCount") VALUES
    (1, 'Потолок подвесной', 'LV_Потолок_50_1', 50, 1),
    (2, 'Потолок подвесной', 'LV_Потолок_50_2', 50, 2),
    (3, 'Потолок подвесной', 'LV_Потолок_100_1', 100, 1),
    (4, 'Потолок подвесной', 'LV_Потолок_100_2', 100, 2),
    (5, 'Потолок каркасный', 'LV_Потолок_Каркас_50_1', 50, 1),
    (6, 'Потолок каркасный', 'LV_Потолок_Каркас_50_2', 50, 2),
    (7, 'Потолок каркасный', 'LV_Потолок_Каркас_100_1', 100, 1),
    (8, 'Потолок каркасный', 'LV_Потолок_Каркас_100_2', 100, 2);
INSERT INTO "FloorInfos" ("Id", "Name", "TypeName", "NoiseIndex", "NoiseIndex1", "NoiseIndex2") VALUES
    (1, 'Плита 200', 'ADSK_Перекрытие_Плита_200', 52, 58, 60),
    (2, 'Плита 220', 'ADSK_Перекрытие_Плита_220', 54, 59, 62);
INSERT INTO "DraftingViewInfos" ("Id", "Name", "TypeName", "FullName", "WallName") VALUES
    (1, 'Примыкание к перекрытию', 'Примыкание', '1.1', 'W-1'),
    (2, 'Примыкание к стене', 'Примыкание', '1.2', 'W-1'),
    (3, 'Угол', 'Угол', '2.1', 'B-2'),
    (4, 'Угол', 'Угол', '3.1', 'B-3');
INSERT INTO "HeightToStep" ("WallId", "Height", "Step") VALUES
    (1, 3.0, 50), (1, 4.5, 75), (2, 3.5, 50);
INSERT INTO "Consumptions" ("LightWallId", "WallThickness", "ParameterId", "Value") VALUES
    (1, 50, 1, 2.4), (1, 50, 3, 3.0), (1, 50, 4, 34),
    (1, 75, 1, 2.4), (1, 75, 2, 4.1), (1, 75, 3, 4.5), (1, 75, 4, 51),
    (2, 50, 1, 2.4), (2, 50, 3, 3.5), (2, 50, 4, 40);
