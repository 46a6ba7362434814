INSERT INTO Item (Name) VALUES ('apple'), ('pear'), ('plum');
