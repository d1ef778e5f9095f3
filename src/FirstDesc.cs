/*
 * Holds a table of one-time guide entries and shows one of them by id, marking that entry's user
 * flag through DataManager. ShowFirstDesc indexes the table with the integer value of an
 * eFirstDescID, then branches on the entry's type. MESSAGE opens an InfoWindow with title and
 * message, TEXTURE opens a PanelFirstDescTexture with the texture name, and REVIEW opens a
 * PanelReviewWindow with the texture and the message. The caller's callback runs when the player
 * closes whichever window opened. updateUserFlag wraps the flag update in the progress icon.
 */
using System;
using UnityEngine;

public class FirstDesc
{
	/// <summary>
	/// Positional table: each eFirstDescID value is used directly as an index here, so entries must
	/// stay in the same order as that enum, and additions must go in step with it. MESSAGE entries
	/// use title and message, TEXTURE entries use texname, and REVIEW entries use texname and
	/// message. Both REVIEW entries carry the same flag, and some texture names appear in more than
	/// one entry.
	/// </summary>
	public static readonly sFirstDescItem[] _itemList = new sFirstDescItem[]{
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500001",								 
																											 flag = USER_FLAGS.READ_MAIN_STORY,						 
																											 type = eFirstDescType.TEXTURE											 },
																							

			new sFirstDescItem{title = "■列伝ストーリーについて■",										 message = "レブナントのレベルが一定値まで溜まると、\n列伝ストーリーが開放されることがあります。\n",
																											 texname = "",															 
																											 flag = USER_FLAGS.READ_LVUP_QUEST,						 
																											 type = eFirstDescType.MESSAGE											 },
																											 
			new sFirstDescItem{title = "■プレイヤーランクアップ■",											 
																											 message = "プレイヤーの経験値がたまると\nプレイヤーランクがアップ！\n\n"
																													 + NGUIFontColorTag.red + "ランクアップすると、APが全回復！[-]\nまた、最大APやパーティコスト\n最大フレンド数が増えていくよ。",
																											 texname = "",															 
																											 flag = USER_FLAGS.READ_USER_LVUP,						 
																											 type = eFirstDescType.MESSAGE											 },
																											 
			new sFirstDescItem{title = "■ショップについて■",												 message = "ショップでは、Eキューブや回復アイテムを\n購入することができるよ！\n\nお買い得商品の情報は、お知らせを見てみよう。",
																											 texname = "",															 
																											 flag = USER_FLAGS.READ_SHOP_GUIDE,						 
																											 type = eFirstDescType.MESSAGE											 },

			new sFirstDescItem{title = "",																	 message = "[ff66ff]「TIME DRIVE」[-]ボタンを押して\nまずは[ff66ff]「メインストーリー」[-]を進めましょう！",
																											 texname = "",															 
																											 flag = USER_FLAGS.READ_TUTORIALEND_GUIDE,				 
																											 type = eFirstDescType.MESSAGE											 },
																									
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500003",												 
																											 flag = USER_FLAGS.READ_SEARCHFIRST_GUIDE,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500001",												 
																											 flag = USER_FLAGS.READ_SEARCHMAIN_GUIDE,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500002",												 
																											 flag = USER_FLAGS.READ_SEARCHBONDS_GUIDE,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500009",												 
																											 flag = USER_FLAGS.READ_WEAPON_GUIDE,						 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500004",												 
																											 flag = USER_FLAGS.READ_RAID_GUIDE,						 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500006",												 
																											 flag = USER_FLAGS.READ_EVENTMONEY_GUIDE,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500007",												 
																											 flag = USER_FLAGS.READ_EVENTCHIP_GUIDE,					 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "gacha_event_info_0001",										
																											 flag = USER_FLAGS.READ_LOTTERYSTEPUP_GUIDE,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "gacha_history_info",										
																											 flag = USER_FLAGS.READ_LOTTERYSTORY_GUIDE,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500010",												 
																											 flag = USER_FLAGS.READ_DAILYMONEY_GUIDE,					 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500011",												 
																											 flag = USER_FLAGS.READ_DAILYCHIP_GUIDE,					 
																											 type = eFirstDescType.TEXTURE											 },
																									
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "greatbattle_001",											 
																											 flag = USER_FLAGS.READ_GREATBATTLE_GUIDE1,				 
																											 type = eFirstDescType.TEXTURE											 },
			
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "greatbattle_002",											 
																											 flag = USER_FLAGS.READ_GREATBATTLE_GUIDE2,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "greatbattle_003",											 
																											 flag = USER_FLAGS.READ_GREATBATTLE_GUIDE3,				
																											 type = eFirstDescType.TEXTURE											 },				

			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "greatbattle_004",											 
																											 flag = USER_FLAGS.READ_GREATBATTLE_GUIDE4,				 
																											 type = eFirstDescType.TEXTURE											 },																				
																											 
			new sFirstDescItem{title = "",																	 message = "※※※※※※※さんのおかげで、\n戦国時代を正しい歴史に戻せました！\nここまでのお話の感想などをレビューで\n聞かせてもらえませんか？\nそうしたら……\nわたし、もっとがんばれると思います！",																											 
																											 texname = "live_long_00004",
																											 flag = USER_FLAGS.READ_REVIEW_QUESTEND,					 
																											 type = eFirstDescType.REVIEW											 },
																											 
			new sFirstDescItem{title = "",																	 message = "わー！Sランク獲得……すごいです！\n今のお気持ちを聞かせてもらえませんか？\n\nきっと、※※※※※※※さんの言葉が\n他のみなさんの励みになると思うんです！",																											 
																											 texname = "live_long_00004",
																											 flag = USER_FLAGS.READ_REVIEW_QUESTEND,					 
																											 type = eFirstDescType.REVIEW											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500012",												 
																											 flag = USER_FLAGS.READ_POTENTIAL_GUIDE,					 
																											 type = eFirstDescType.TEXTURE											 },
																											 										
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500013",												 
																											 flag = USER_FLAGS.READ_RAID_SKIP_GUIDE,					 
																											 type = eFirstDescType.TEXTURE											 },

														
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "",															 
																											 flag = USER_FLAGS.UPDATE_VER_1_6_TO_1_7,					 
																											 type = eFirstDescType.MESSAGE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "greatbattle_003",											 
																											 flag = USER_FLAGS.READ_GREATBATTLE_GUIDE5,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "greatbattle_005",											 
																											 flag = USER_FLAGS.READ_GREATBATTLE_GUIDE6,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "greatbattle_006",											 
																											 flag = USER_FLAGS.READ_GREATBATTLE_GUIDE7,				 
																											 type = eFirstDescType.TEXTURE											 },
																											 
			new sFirstDescItem{title = "",																	 message = "",
																											 texname = "tut_500015",												 
																											 flag = USER_FLAGS.READ_BATTLE_OPTION_GUIDE,				 
																											 type = eFirstDescType.TEXTURE											 },																				
																																																						 
	};
	
	
	
	
	/// <summary>
	/// id must map to an index inside _itemList, or the array access throws. resultCallBack may be
	/// null, because every branch checks it before calling.
	/// </summary>
	public static void ShowFirstDesc(Action resultCallBack, eFirstDescID id, GameObject parent = null, bool resetPosition = false)
	{ 	
		// All three branches read the same entry. A type value without a case opens nothing and
		// never calls resultCallBack.
		switch(_itemList[(int)id].type)
		{
			case eFirstDescType.MESSAGE:
				// For messages and textures the flag is sent as soon as the window opens, before
				// the player closes it, so the guide counts as seen even if it is never dismissed.
				updateUserFlag(_itemList[(int)id].flag);
				// Passes the OK label and an empty cancel label, so the window has a single
				// button. The window is destroyed on close and shown over a faded background with
				// window type Type04.
				InfoWindow.Show(
					(bool sel)=>{ 
						// Plays the close sound first, then calls the caller's callback.
						Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04");
						if(resultCallBack != null)
							resultCallBack();
					},
					PanelCommonDialog.TitleType.TextOnly,
					_itemList[(int)id].title, 
					_itemList[(int)id].message, 
					Message.Get(Message.GameInfo.OK),
					string.Empty,
					true,
					true,
					PanelCommonDialog.WindowType.Type04
				);
				break;

			case eFirstDescType.TEXTURE:
				updateUserFlag(_itemList[(int)id].flag);
				PanelFirstDescTexture fpanel = PanelFirstDescTexture.Create();
				fpanel.Show(
					(bool sel)=>{ 
						Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04");
						if(resultCallBack != null)
							resultCallBack();
					}, 
					_itemList[(int)id].texname
				);
				break;
				
			case eFirstDescType.REVIEW:
				// Unlike the other types, no flag is sent when the review window opens; it is set
				// later, depending on the player's choice.
				PanelReviewWindow panel = PanelReviewWindow.Create();
				panel.Show(
					(PanelReviewWindow.ReviewResult res)=>{ 
						// The callback runs before the result is examined, so it fires for every
						// choice, ahead of the sound, the flag update and any store link.
						if(resultCallBack != null)
							resultCallBack();
						switch(res)
						{						
							// Declining plays the cancel sound and sets the flag.
							case PanelReviewWindow.ReviewResult.No:
								Sound.SE.PlaySE ("SE_CANCEL");
								updateUserFlag(_itemList[(int)id].flag);
								break;
							// Next plays the touch sound but leaves the flag unset, so this entry
							// stays unmarked.
							case PanelReviewWindow.ReviewResult.Next:
								Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04");
								break;
							// Review sets the flag first and then opens AppInit.StoreURL with
							// Application.OpenURL.
							case PanelReviewWindow.ReviewResult.Review:
								Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04");  
								updateUserFlag(_itemList[(int)id].flag);
								Application.OpenURL(AppInit.StoreURL);
								break;
						}
					}, 
					_itemList[(int)id].texname,
					_itemList[(int)id].message
				);
				break;									
		}
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Shows the progress icon and asks DataManager.accessor to update the flag. The icon is hidden
	/// in the completion callback whatever DP_RESULT comes back. The caller is not told when the
	/// update ends, so ShowFirstDesc does not wait for it.
	/// </summary>
	private static void updateUserFlag(USER_FLAGS flag)
	{
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.updateUserFlag((DP_RESULT res)=>{
			SequenceManager.ShowProgressIcon(false);
		}, flag);
	}
	
	
}
