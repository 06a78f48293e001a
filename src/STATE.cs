//Shelf state: a cover opens its book only while BLANK
public enum STATE
{
	BLANK,
	TIP,
	DOWNLOADING
}
