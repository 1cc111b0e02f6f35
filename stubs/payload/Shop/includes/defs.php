<?php
	define('DB_HOST', 'localhost');
	define('DB_USER', 'root');
	define('DB_PASS', '');
	define('DB_NAME', 'shop');
	define('SHOP_VERSION', '3.2.1');
	define('ADMIN_EMAIL', 'admin@localhost.ru');
	define('ADMIN_PWD', 'admin');
?>
