/*
 * Intermediate parse classes that copy into daExpTable: each table array is copied element by
 * element into fresh arrays, and a null or empty exptable leaves the target unchanged.
 */
using UnityEngine;
 public class expParam_
 {
	public	int	exp_type;
	public	int[]	table;

	public	void	ToObject(expParam obj){
		obj.exp_type = exp_type;
		obj.table = new int[table.Length];
		for(int i=0;i<table.Length;i++)	obj.table[i] = table[i];
	}
 };
 
 public class daExpTable_
 {
	public	expParam_[]	exptable;
	
	public	void	ToObject(daExpTable obj){
		if(exptable!=null && exptable.Length>0){
			obj.exptable = new expParam[exptable.Length];
			for(int i=0;i<exptable.Length;i++){
				obj.exptable[i] = new expParam();
				exptable[i].ToObject( obj.exptable[i] );
			}
		}
	}
 };
