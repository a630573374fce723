-- Sample data for the stand-in: a database with tables, an index, a view, a procedure and a function,
-- a second, empty database to copy into, and the user that the sample connections log in with.
CREATE DATABASE IF NOT EXISTS sampledb;
CREATE DATABASE IF NOT EXISTS archivedb;
CREATE USER IF NOT EXISTS 'explorer'@'localhost' IDENTIFIED BY 'explorer';
GRANT ALL PRIVILEGES ON *.* TO 'explorer'@'localhost';
USE sampledb;
CREATE TABLE IF NOT EXISTS customers (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(50) NOT NULL,
  city VARCHAR(40) NULL
);
CREATE TABLE IF NOT EXISTS orders (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  customer_id INT NOT NULL,
  amount DECIMAL(10,2) NOT NULL,
  ordered DATE NULL,
  INDEX ix_orders_customer (customer_id, ordered)
);
INSERT IGNORE INTO customers (id, name, city) VALUES (1, 'Ada', 'London'), (2, 'Linus', 'Helsinki'), (3, 'Grace', NULL);
INSERT IGNORE INTO orders (id, customer_id, amount, ordered) VALUES (1, 1, 12.50, '2026-01-05'), (2, 1, 7.25, '2026-02-11'), (3, 2, 99.00, NULL);
CREATE OR REPLACE VIEW customer_orders AS
  SELECT c.name, o.amount FROM customers c JOIN orders o ON o.customer_id = c.id;
DELIMITER //
CREATE OR REPLACE PROCEDURE add_order(IN p_customer INT, IN p_amount DECIMAL(10,2), OUT p_id INT)
BEGIN
  INSERT INTO orders (customer_id, amount) VALUES (p_customer, p_amount);
  SET p_id = LAST_INSERT_ID();
END //
CREATE OR REPLACE FUNCTION customer_total(p_customer INT) RETURNS DECIMAL(12,2) READS SQL DATA
BEGIN
  RETURN (SELECT COALESCE(SUM(amount), 0) FROM orders WHERE customer_id = p_customer);
END //
DELIMITER ;
