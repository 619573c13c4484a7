-- migration 1.22.0 to 1.51.100
SELECT 1
