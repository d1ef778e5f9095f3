/*
 * Sort and filter panel for the raid book, where seven serialized units each own one part of a
 * ButtonStatus: sort type, sort order and five filter lists. Initialize pushes a status into the
 * units, Show snapshots the live selections so Cancel can put them back, and OnClickOk notifies
 * the owner and hides. GetButtonStatus reads the selections back out of the units, and
 * OnClickPreset keeps the sort choices while clearing every filter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PanelSortRaidBook : BaseObject {

	[SerializeField]
	private RaidBookSortUnitSortType _unitSortType;
	[SerializeField]
	private RaidBookSortUnitSortOrder _unitSortOrder;
	[SerializeField]
	private RaidBookSortUnitFilterJob _unitFilterJob;
	[SerializeField]
	private RaidBookSortUnitFilterAcquisition _unitFilterAcquisition;
	[SerializeField]
	private RaidBookSortUnitFilterKey _unitFilterKey;
	[SerializeField]
	private RaidBookSortUnitFilterCore _unitFilterCore;
	[SerializeField]
	private RaidBookSortUnitFilterWeapon _unitFilterWeapon;

	/// <summary>
	/// Status last pushed into the units by Initialize, Cancel or OnClickPreset.
	/// </summary>
	private ButtonStatus _buttonStatus = new ButtonStatus();

	/// <summary>
	/// Snapshot taken by Show; Cancel restores it, so Show must run before Cancel.
	/// </summary>
	private ButtonStatus _buttonStatusCache;

	private void Awake () {
	}

	// Use this for initialization
	void Start () {
		// The core filter's icon textures are loaded once when the panel starts.
		_unitFilterCore.LoadIconTexture ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	GameObject _receiver;

	/// <summary>
	/// A null status is replaced by a default one with first enum values and empty filter lists.
	/// Call this before Show, since Show reads from the units.
	/// </summary>
	public void Initialize(GameObject owner, ButtonStatus buttonStatus) {

		_receiver = owner;

		if (buttonStatus != null) {
			_buttonStatus = buttonStatus;
		} else {
			_buttonStatus = new ButtonStatus ();
		}

		_unitSortType.Initialize (_buttonStatus.sortType);
		_unitSortOrder.Initialize (_buttonStatus.sortOrder);
		_unitFilterJob.Initialize (_buttonStatus.filterJobs);
		_unitFilterAcquisition.Initialize (_buttonStatus.filterAcquisitions);
		_unitFilterKey.Initialize (_buttonStatus.filterKeys);
		_unitFilterCore.Initialize (_buttonStatus.filterCores);
		_unitFilterWeapon.Initialize (_buttonStatus.filterWeapons);
	}

	public void Show() {
		cachedGameObject.SetActive (true);
		_buttonStatusCache = GetButtonStatus ();
	}

	public void Hide() {
		cachedGameObject.SetActive (false);
	}

	/// <summary>
	/// Puts the units back to the Show snapshot without notifying the owner; pass false to keep the
	/// panel open.
	/// </summary>
	public void Cancel(bool _withHide = true) {
		_buttonStatus = _buttonStatusCache;
		DirectSelectButtons (_buttonStatusCache);
		if ( _withHide ) { 
			Hide ();
		}
	}

	public void OnClickOk() {
		Sound.SE.PlaySE("SE_FIX", null);
		// The owner gets ProcessOnClickOk only when set, and the panel hides either way.
		if( _receiver != null ) { 
	 		ExecuteEvents.Execute<IRaidBookPageAllMessageTarget>( _receiver , null, ( x,y ) => x.ProcessOnClickOk()); 
		}
		Hide ();
	}

	public void OnClickPreset() {
		Sound.SE.PlaySE("SE_CANCEL", null);
		ButtonStatus presetButtonStatus = GetButtonStatus ();
		// The new ButtonStatus starts with empty filter lists, so only sort type and order survive
		// the reset.
		ButtonStatus _preset = new ButtonStatus ();
		_preset.sortType = presetButtonStatus.sortType;
		_preset.sortOrder = presetButtonStatus.sortOrder;
		_buttonStatus = _preset;
		DirectSelectButtons(_preset);
	}

	private void DirectSelectButtons(ButtonStatus buttonStatus) {
		_unitSortType.DirectSelect (buttonStatus.sortType);
		_unitSortOrder.DirectSelect (buttonStatus.sortOrder);
		_unitFilterJob.DirectSelect (buttonStatus.filterJobs);
		_unitFilterAcquisition.DirectSelect (buttonStatus.filterAcquisitions);
		_unitFilterKey.DirectSelect (buttonStatus.filterKeys);
		_unitFilterCore.DirectSelect (buttonStatus.filterCores);
		_unitFilterWeapon.DirectSelect (buttonStatus.filterWeapons);
	}

	public enum SortType {
		Arrival = 0,	// 実装日
		Schedule,		// 開催日
		Convert,		// 交換率
		Max,
	}

	public enum SortOrder {
		Asc = 0,	// 小さい順・古い順
		Desc,		// 大きい順・新しい順
		Max,
	}

	public enum FilterJob {
		Attacker = 0,
		Rider,
		Shooter,
		Max,
	}

	public enum FilterAcquisition {
		NotHave = 0,
		Uncompleted,
		Completed,
		Max,
	}

	public enum FilterKey {
		Ultimate = 0,	// アルティメット解放
		SSR,			// SSR解放
		SR,				// SR解放
		Max,
	}

	public enum FilterCore {
		Red = 0,
		Blue,
		Yellow,
		White,
		Green,
		Purple,
		Orange,
		Face,
		Max,
	}

	public enum FilterWeapon {
		Sword = 0,
		Axe,
		Lance,
		Sickle,
		Bow,
		Rifle,
		Max,
	}

	public class ButtonStatus {
		public SortType sortType;
		public SortOrder sortOrder;
		public List<FilterJob> filterJobs = new List<FilterJob>();
		public List<FilterAcquisition> filterAcquisitions = new List<FilterAcquisition> ();
		public List<FilterKey> filterKeys = new List<FilterKey> ();
		public List<FilterCore> filterCores = new List<FilterCore> ();
		public List<FilterWeapon> filterWeapons = new List<FilterWeapon> ();

		public ButtonStatus() {
		}

		/// <summary>
		/// Each list is copied into a new list, so edits to the clone's filters do not touch this
		/// instance.
		/// </summary>
		public ButtonStatus Clone() {
			ButtonStatus data = new ButtonStatus ();
			data.sortType = sortType;
			data.sortOrder = sortOrder;
			data.filterJobs = new List<FilterJob> ();
			data.filterJobs.AddRange (filterJobs);
			data.filterAcquisitions = new List<FilterAcquisition> ();
			data.filterAcquisitions.AddRange (filterAcquisitions);
			data.filterKeys = new List<FilterKey> ();
			data.filterKeys.AddRange (filterKeys);
			data.filterCores = new List<FilterCore> ();
			data.filterCores.AddRange (filterCores);
			data.filterWeapons = new List<FilterWeapon> ();
			data.filterWeapons.AddRange (filterWeapons);
			return data;
		}
	}

	public ButtonStatus GetButtonStatus() {
		// Sort units take their first selection, so each must report at least one or the indexing
		// throws.
		SortType sortType = _unitSortType.GetSelects () [0];
		SortOrder sortOrder = _unitSortOrder.GetSelects () [0];
		List<FilterJob> filterJobs = _unitFilterJob.GetSelects();
		List<FilterAcquisition> filterAcquisitions = _unitFilterAcquisition.GetSelects ();
		List<FilterKey> filterKeys = _unitFilterKey.GetSelects ();
		List<FilterCore> filterCores = _unitFilterCore.GetSelects ();
		List<FilterWeapon> filterWeapons = _unitFilterWeapon.GetSelects ();
		ButtonStatus buttonStatus = new ButtonStatus ();
		buttonStatus.sortType = sortType;
		buttonStatus.sortOrder = sortOrder;
		// Filter lists are stored as the units return them, without copying; use Clone for an
		// independent status.
		buttonStatus.filterJobs = filterJobs;
		buttonStatus.filterAcquisitions = filterAcquisitions;
		buttonStatus.filterKeys = filterKeys;
		buttonStatus.filterCores = filterCores;
		buttonStatus.filterWeapons = filterWeapons;
		return buttonStatus;
	}
}
