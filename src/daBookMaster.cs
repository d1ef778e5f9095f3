/*
 * Holds book lists, one per BOOK_TYPE. GetBookList scans them in order and returns the first list
 * with a matching type, or null.
 */
using UnityEngine;

public class daBookMaster
{


	public daBookMaster() {}
	
	public void clear()
	{
		// After clear, booklist must be set again before GetBookList is called, since it reads
		// booklist.Length.
		booklist = null;
	}
	public BookList[]		booklist;
	
	public BookList GetBookList(BOOK_TYPE type)
	{
		for( int index = 0; index < booklist.Length; ++index )
		{
			if( booklist[index].type == type )
			{
				return booklist[index];
			}
		}
		return null;
	}
}

public class BookList
{
	public BOOK_TYPE type;
	public BookData[] list;
	
	public BookList() {}
}

public class BookData
{
	public string title;
	public string desc;
	public int    release_time;
	public int    release_type;
	
	
	
	public int    id;
	public int[]	quest_list;
	
	public BookData() {}
}
