-- The agent's terminal (an MT3 client database): what the send delivered to it (the package in
-- mt-package/), the company id, a 3.0.20 core without a route key, and two orders the agent entered,
-- the second without a comment.
ATTACH 'mt-package/stmobile.db3' AS pkg;
INSERT INTO refRoutes (id, Code, Name, deleted) SELECT id, Code, Name, 0 FROM pkg.refRoutes;
INSERT INTO refBuyers (id, Name, Address, deleted) SELECT id, Name, Address, 0 FROM pkg.refBuyers;
INSERT INTO refBuyPoints (id, Name, Address, idBuyer, deleted) SELECT id, Name, Address, idBuyer, 0 FROM pkg.refBuyPoints;
INSERT INTO refGoods (id, Name, deleted) SELECT id, Name, 0 FROM pkg.refGoods;
INSERT INTO obmetroExchangeStatus (idRoute, idLastSession, idPhotoSession) SELECT idRoute, idLastSession, idPhotoSession FROM pkg.obmetroExchangeStatus;
DETACH pkg;
INSERT INTO Consts (id, CodeKey, Value) VALUES (1, 'CompanyID', 'ACME');
INSERT INTO Settings (id, CodeKey, Value) VALUES (2, 'runCoreVersion', 'core-3.0.20');
INSERT INTO DocJournal (id, idBuyPoint, idRoute, OpDate, DateTimeStamp, PrintDocNum, Comment, outercode, idStatus, deleted)
  SELECT 1001, id, (SELECT id FROM refRoutes), '2024-01-02 10:00:00', '2024-01-02 10:05:00', 15, 'Срочно', 'ORD-1', 1, 0
  FROM refBuyPoints WHERE Name = 'Магазин у леса';
INSERT INTO dhPreOrder (id, OpDate, DeliveryDate, idBuyer, idCounteragent, idPayType, idFirm, idStore, Amount)
  SELECT 1001, '2024-01-02 10:00:00', '2024-01-03 09:00:00', idBuyer, 0, 1, 1, 1, 360 FROM refBuyPoints WHERE Name = 'Магазин у леса';
INSERT INTO drPreOrder (id, idDoc, idGoods, idUnit, idPriceType, UnitFactor, Quantity, Price, Amount)
  SELECT 1002, 1001, id, 1, 1, 1, 3, 120, 360 FROM refGoods WHERE Name = 'Чай';
INSERT INTO DocJournal (id, idBuyPoint, idRoute, OpDate, DateTimeStamp, PrintDocNum, outercode, idStatus, deleted)
  SELECT 1003, id, (SELECT id FROM refRoutes), '2024-01-02 11:00:00', '2024-01-02 11:05:00', 16, 'ORD-2', 1, 0
  FROM refBuyPoints WHERE Name = 'Киоск';
INSERT INTO dhPreOrder (id, OpDate, DeliveryDate, idBuyer, idCounteragent, idPayType, idFirm, idStore, Amount)
  SELECT 1003, '2024-01-02 11:00:00', '2024-01-03 09:00:00', idBuyer, 0, 1, 1, 1, 500 FROM refBuyPoints WHERE Name = 'Киоск';
INSERT INTO drPreOrder (id, idDoc, idGoods, idUnit, idPriceType, UnitFactor, Quantity, Price, Amount)
  SELECT 1004, 1003, id, 1, 1, 1, 2, 250, 500 FROM refGoods WHERE Name = 'Кофе';
