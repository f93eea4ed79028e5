-- A small sample: two shops, their groups, depts and products, printers and KDS screens.
INSERT INTO productlevel (ProductLevelID, ProductLevelCode, ProductLevelName, IsShop, MasterShop) VALUES
 (1, 'S01', 'สาขาสยาม', 1, 0),
 (2, 'S02', 'สาขาสีลม', 1, 1);

INSERT INTO productgroup (ProductGroupID, ProductGroupCode, ProductGroupName, ProductLevelID) VALUES
 (1, 'G01', 'อาหาร', 1),
 (2, 'G02', 'เครื่องดื่ม', 1),
 (3, 'G03', 'ของหวาน', 2);

INSERT INTO productdept (ProductDeptID, ProductDeptCode, ProductDeptName, ProductGroupID) VALUES
 (1, 'D01', 'ต้ม', 1),
 (2, 'D02', 'ผัด', 1),
 (3, 'D03', 'กาแฟ', 2),
 (4, 'D04', 'ไอศกรีม', 3);

INSERT INTO products (ProductID, ProductCode, ProductName, ProductDeptID) VALUES
 (1, 'P001', 'ต้มยำกุ้ง', 1),
 (2, 'P002', 'ต้มข่าไก่', 1),
 (3, 'P003', 'ผัดไทย', 2),
 (4, 'P004', 'กาแฟเย็น', 3),
 (5, 'P005', 'ไอศกรีมกะทิ', 4);

INSERT INTO printers (PrinterID, PrinterName) VALUES
 (-1, 'No Printer'),
 (1, 'ครัวร้อน'),
 (2, 'บาร์น้ำ');

INSERT INTO computername (KDSID, ComputerName, ComputerType) VALUES
 (1, 'KDS ครัว', 3),
 (2, 'KDS บาร์', 3),
 (9, 'POS 1', 1);
