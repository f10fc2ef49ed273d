-- Example database for the SQL Server stand-in: a customer and its orders.
CREATE TABLE Customer (
    CustomerID int NOT NULL PRIMARY KEY,
    Name nvarchar(50) NOT NULL,
    Balance money NULL
);

CREATE TABLE Orders (
    OrderID int NOT NULL PRIMARY KEY,
    CustomerID int NOT NULL REFERENCES Customer (CustomerID),
    OrderDate datetime NOT NULL,
    Note varchar(200) NULL
);
