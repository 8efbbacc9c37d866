-- Tables of every database (the main one, the image and the recording ones); runs on SQL Server and SQLite.
CREATE TABLE 使用者資料表 (
    使用者UID NVARCHAR(128),
    建立日期 NVARCHAR(64),
    暱稱 NVARCHAR(100),
    驗證碼 NVARCHAR(100),
    APPLE登入 BIT,
    APPLE信箱 NVARCHAR(256),
    重設密碼 BIT,
    GOOGLE登入 BIT,
    電話 NVARCHAR(50),
    地址 NVARCHAR(256)
);
CREATE TABLE 貼文控制表 (
    控制表單號 NVARCHAR(50),
    時間 NVARCHAR(50),
    內容 NVARCHAR(4000),
    圖片流水號1 NVARCHAR(50),
    圖片流水號2 NVARCHAR(50),
    圖片流水號3 NVARCHAR(50),
    圖片流水號4 NVARCHAR(50),
    圖片流水號5 NVARCHAR(50),
    錄音流水號 NVARCHAR(50),
    地點1 NVARCHAR(256),
    地點2 NVARCHAR(256),
    UID NVARCHAR(128),
    圖片資料庫 NVARCHAR(100),
    錄音資料庫 NVARCHAR(100)
);
CREATE TABLE 圖片資料庫 (
    圖片流水號 NVARCHAR(50),
    圖片 IMAGE,
    控制表單號 NVARCHAR(50)
);
CREATE TABLE 錄音資料庫 (
    錄音流水號 NVARCHAR(50),
    錄音檔 IMAGE,
    控制表單號 NVARCHAR(50)
);
CREATE TABLE 資料庫控制表 (
    資料庫名稱 NVARCHAR(100),
    資料庫鎖定 BIT
);
CREATE TABLE 網頁讀取 (
    名稱 NVARCHAR(50),
    網址 NVARCHAR(500)
);
CREATE TABLE 版本號管理 (
    安卓系統版本號 NVARCHAR(20),
    安卓送審版本號 NVARCHAR(20)
);
INSERT INTO 版本號管理 (安卓系統版本號, 安卓送審版本號) VALUES (N'1.0.0', N'1.0.0');
INSERT INTO 網頁讀取 (名稱, 網址) VALUES (N'協會', N'https://example.com/協會');
INSERT INTO 網頁讀取 (名稱, 網址) VALUES (N'行動', N'https://example.com/行動');
INSERT INTO 網頁讀取 (名稱, 網址) VALUES (N'分解菌', N'https://example.com/分解菌');
INSERT INTO 資料庫控制表 (資料庫名稱, 資料庫鎖定) VALUES (N'圖片資料庫01', 0);
INSERT INTO 資料庫控制表 (資料庫名稱, 資料庫鎖定) VALUES (N'錄音資料庫01', 0);
