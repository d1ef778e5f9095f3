/*
 * Holds experience tables keyed by type; getParam scans the array in order and returns the first
 * entry whose exp_type matches, or null when none does.
 */
using static MemShuffle;

public	class	expParam{
	private	ParamS_int	_exp_type	= new ParamS_int();
	public	int			exp_type	{
		set{	_exp_type.Value = value;	}
		get{	return _exp_type.Value;		}
	}
	public	int[]		table;
}

public	class	daExpTable{
	public	expParam[]	exptable;
	public	daExpTable(){
	}
	
	/**
	初期化.
	*/
	public	void	clear(){
		exptable = null;
	}
	
	/**
	経験値テーブルの取り出し.
	*/
	public	expParam	getParam(int type){
		foreach(expParam param in exptable){
			if(param.exp_type == type)	return	param;
		}
		return	null;
	}
}
