-- migration 1.21.0 to 1.51.100
SELECT 1
