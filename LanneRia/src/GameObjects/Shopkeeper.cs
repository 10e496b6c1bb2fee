/*
 * Runs an in-world merchant that the player opens with an up press; opening it pauses the game and
 * shows a row of item slots until the player leaves. The constructor picks one of two stock sets
 * by ShopType: consumables and subweapons, or combat skills. Each set has its own idle animations,
 * hints and chatter, and the constructor then appends the Exit entry and keeps a backup list that
 * Reset restores. Interaction raises both the global GameManager.shopping flag and this instance's
 * shopping flag; Update runs UpdateShopping and DrawUI draws the store only while both are set and
 * no dialogue box is showing. A purchase goes from UpdateShopping through BoughtItem, which checks
 * gold, hands over the item or ability, and takes the price from the player's gold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LanneRia.Colliders;
namespace LanneRia.GameObjects
{
	class Shopkeeper : InteractableObject
	{
		/// <summary>
		/// Shared by every shopkeeper and fetched from ContentBank by the first constructor that
		/// needs it, so later instances reuse the same texture.
		/// </summary>
		static Texture2D potionstore;
		static Texture2D skillstore;
		
		/// <summary>
		/// Source rectangle into the store texture strips, 23 by 23; the draw methods move only X
		/// to pick a cell, so Y and size stay as set in the constructor.
		/// </summary>
		Rectangle storeRectangle;
		/// <summary>
		/// Holds the three idle animations under the keys idle1, idle2 and idle3.
		/// </summary>
		AnimationHandler Animator;

		/// <summary>
		/// Current stock in display order; index points into it and wraps at both ends in
		/// UpdateShopping.
		/// </summary>
		public List<ShopItem> shopItems;
		/// <summary>
		/// Snapshot of the constructed stock, Exit included, that Reset copies back into shopItems.
		/// </summary>
		public List<ShopItem> shopItemsBackup;
		public int index;

		static Texture2D shopIndex; 
		static Texture2D notavailable;

		/// <summary>
		/// Toggled by DrawUI to flash the orange highlight on the selected slot.
		/// </summary>
		bool blink;

		ShopType shopType;
		/// <summary>
		/// Set only between Interaction and StopShop, so that of several shopkeepers only the one
		/// the player opened reacts while GameManager.shopping is set.
		/// </summary>
		bool shopping;
		/// <summary>
		/// Cleared on each Interaction and set by YesCanBuy; StopShop reads it to choose the item
		/// shopkeeper's parting sound.
		/// </summary>
		bool boughtSomething;

		/// <summary>
		/// Colour of this shopkeeper's spoken sentences and of the store title; set per shop type
		/// below.
		/// </summary>
		Color talkColor;

		const float fontScale = 0.175f;

		/// <summary>
		/// Builds stock, dialogue and animations for one of two shop types; any ShopType other than
		/// item falls into the skill-shop branch.
		/// </summary>
		public Shopkeeper(Vector2 position, ShopType st)
		{
			// Shifts the spawn point 12 left and 32 up before Position is set below.
			position = new Vector2(position.X - 12, position.Y - 32);
			index = 0;
			this.shopItems = new List<ShopItem>();
			// Size of the interaction box; DrawExtra also uses it to anchor the sprite.
			Width = 49; Height = 57;
			objectType = InteractableObjectType.shopkeeper;
			interactionType = InteractionType.pressUp;
			this.Animator = new AnimationHandler();

			// Folder passed to Animation.Load for the merchant idle XML files.
			string path = @"Content//Textures//Shop//";
			if (shopIndex == null) shopIndex = ContentBank.instance.GetTexture("shopIndex");
			if (notavailable == null) notavailable = ContentBank.instance.GetTexture("notavailable");

			shopType = st;
			this.Position = position;
			storeRectangle = new Rectangle(0, 0, 23, 23);
			if (shopType == ShopType.item)
			{
				if (potionstore == null) potionstore = ContentBank.instance.GetTexture("potionstore");

				Animator.AnimationCache.Add("idle1", Animation.Load("merchantPotion_idle1.xml", path));
				Animator.AnimationCache.Add("idle2", Animation.Load("merchantPotion_idle2.xml", path));
				Animator.AnimationCache.Add("idle3", Animation.Load("merchantPotion_idle3.xml", path));
				// Starts on idle1; Update later swaps idles whenever the current one stops
				// playing.
				Animator.SetAnimation("idle1", true, true, 0);

				// Each AddItem call sorts, so the final order follows ItemEnum values, with price
				// breaking ties, rather than the order written here.
				AddItem(new ShopItem(20, ItemEnum.PotionHealth, "治疗圣水", "治疗圣水能恢复服用者生命值。\n其治疗效果被人类传说嫉妒夸大了，\n但依然很强效。"));
				AddItem(new ShopItem(20, ItemEnum.PotionStamina, "精华圣水", "精华圣水能恢复服用者的精华。\n塑造的恶魔能量能从\n哪怕熟练的巫师身上汲取大量精力。"));
				AddItem(new ShopItem(20, ItemEnum.PotionAntidote, "万灵药", "万灵药能立即治好近乎所有疾病。\n由里萨德的助手酿造而成。"));
				AddItem(new ShopItem(75, ItemEnum.PotionRevive, "生命圣水", "据说服用生命圣水的人\n在一段时间里将不会死亡……\n但代价是什么呢？"));

				AddItem(new ShopItem(80, ItemEnum.Shield, "护盾", "护盾能抵挡大多数攻击。\n正确使用时，或许能\n扭转战局……"));
				AddItem(new ShopItem(60, ItemEnum.Axe, "飞斧", "被你力量"));
				AddItem(new ShopItem(80, ItemEnum.Boomerang, "Crossblade", "被你的力量强化的十字刃\n不过注意了，如果不收集的话\n他们将消失。"));

				// Lines handed out one at a time, in order, by ProTipItem.
				Hints = new List<string>()
				{
					"我是药剂师",
					"我卖各种药剂",
					"我还卖其他道具和武器",
					"想听笑话吗？",
					"怎么让傻子付更多的钱？",
					"就这样：）",
					"万灵药无法治疗灼烧和麻痹",
					"我听说这条徜徉在山脊的<大蛇纹岩<……",
				};

				talkColor = new Color(30, 175, 30);

				// Each entry is one multi-sentence exchange; FirstTimeTalk picks one at random on
				// visits after the first.
				RandomTalk = new List<DialogueBoxSentence[]>();

				List<DialogueBoxSentence> ds0 = new List<DialogueBoxSentence>();
				DialogueBoxSentence dbs0 = new DialogueBoxSentence("随时欢迎你回来。当然了，我是说你还有命的话。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds0.Add(dbs0);
				DialogueBoxSentence dbs1 = new DialogueBoxSentence("虽然没这么快……", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds0.Add(dbs1);
				RandomTalk.Add(ds0.ToArray());

				List<DialogueBoxSentence> ds2 = new List<DialogueBoxSentence>();
				DialogueBoxSentence dbs2 = new DialogueBoxSentence("别盯着我的青蛙看了。这让他感觉不舒服。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds2.Add(dbs2);
				DialogueBoxSentence dbs3 = new DialogueBoxSentence("不，你不能抚摸他。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds2.Add(dbs3);
				RandomTalk.Add(ds2.ToArray());

				List<DialogueBoxSentence> ds4 = new List<DialogueBoxSentence>();
				DialogueBoxSentence dbs4 = new DialogueBoxSentence("如果我是你我就离开这地方。我得承认你很有种。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds4.Add(dbs4);
				DialogueBoxSentence dbs5 = new DialogueBoxSentence("如果你坚持要待在这，你就该停止乐呵呵的傻笑。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds4.Add(dbs5);
				DialogueBoxSentence dbs6 = new DialogueBoxSentence("水中弥留着一个邪恶光环。别在里面待太久。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds4.Add(dbs6);
				RandomTalk.Add(ds4.ToArray());

				List<DialogueBoxSentence> ds5 = new List<DialogueBoxSentence>();
				DialogueBoxSentence dbs7 = new DialogueBoxSentence("如果被火焰骷髅盯上，只管跑。那些家伙就是没完没了。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds5.Add(dbs7);
				RandomTalk.Add(ds5.ToArray());

                
                List<DialogueBoxSentence> ds3 = new List<DialogueBoxSentence>();
                DialogueBoxSentence dbs8 = new DialogueBoxSentence("你无法用正常思维去理解，明白吗？", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
                ds3.Add(dbs8);

                // Sentences are prepared once here so later visits can pass them straight to
                // DialogueBox.StartText.
                foreach (DialogueBoxSentence[] ds in RandomTalk)
					foreach (DialogueBoxSentence dbs in ds)
						dbs.InitializeWords();
			}
			else
			{
				if (skillstore == null) skillstore = ContentBank.instance.GetTexture("skillstore");

				Animator.AnimationCache.Add("idle1", Animation.Load("merchantSkill_idle1.xml", path));
				Animator.AnimationCache.Add("idle2", Animation.Load("merchantSkill_idle2.xml", path));
				Animator.AnimationCache.Add("idle3", Animation.Load("merchantSkill_idle3.xml", path));
				Animator.SetAnimation("idle1", true, true, 0);

				AddItem(new ShopItem(100, ItemEnum.SkillDashLight, "普通疾奔", "疾奔然后使用普通攻击切割\n敌人。"));
				AddItem(new ShopItem(100, ItemEnum.SkillDashHeavy, "重型疾奔", "疾奔然后使用重击在疾奔时\n挥舞重锤。"));
				AddItem(new ShopItem(100, ItemEnum.SkillHeavyCombo, "重型连击攻击", "使用3连击拓展重击方式！"));
				AddItem(new ShopItem(150, ItemEnum.SkillHeavyAir, "空中重击", "你现在可以在空中挥舞重锤了！\n摧毁大量敌人。"));
				AddItem(new ShopItem(150, ItemEnum.SkillRekka, "长矛冲锋", "按下-前-普通攻击施放能够\n穿刺敌人并且\n造成巨大伤害的攻击。"));
				AddItem(new ShopItem(75, ItemEnum.SkillKick, "俯冲踢击", "在空中按住普通攻击使出\n俯冲踢击。"));
				AddItem(new ShopItem(125, ItemEnum.SkillKickUltra, "超级踢击", "超级俯冲踢击。按住下键\n然后按普通攻击。"));

                Hints = new List<string>()
				{
					"你有看见东面的污秽肉团了么?过去那里面满是狂热的恶魔，现在他们全都陨落在诅咒之中了……",
					"我不确定这里到底在发生什么，但是我听说有一个强大的入侵者正在山峰附近制造大量混乱。",
					"他们说那是一个人类干的……但是我并不相信。人类没有那么强大的。",
					"哦对了，你得先证明下自己",
					"你说怎么证明？就是杀杀boss什么的",
					"好吧只要把那些我不认识的家伙痛扁一顿就行了。",
					"或许我什么都不用教你？",
					"我是整个游戏里最酷的家伙……",
				};

				talkColor = Color.Red;

				RandomTalk = new List<DialogueBoxSentence[]>();

				List<DialogueBoxSentence> ds0 = new List<DialogueBoxSentence>();
				// Skill-shop chatter; built and initialized the same way as the item shop's.
				DialogueBoxSentence dbs0 = new DialogueBoxSentence("看到这东边那群污秽的家伙了吗？过去曾有一整个庙宇的虔诚恶魔，现在在它的诅咒下陷落了……", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds0.Add(dbs0);
				RandomTalk.Add(ds0.ToArray());

				List<DialogueBoxSentence> ds1 = new List<DialogueBoxSentence>();
				DialogueBoxSentence dbs1 = new DialogueBoxSentence("我不确定这里到底在发生什么，但是我听说有一个强大的入侵者正在山峰附近制造大量混乱。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds1.Add(dbs1);
				DialogueBoxSentence dbs2 = new DialogueBoxSentence("他们说那是一个人类干的……但是我并不相信。人类没有那么强大的。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds1.Add(dbs2);
				RandomTalk.Add(ds1.ToArray());

				List<DialogueBoxSentence> ds2 = new List<DialogueBoxSentence>();
				DialogueBoxSentence dbs3 = new DialogueBoxSentence("你说怎么分辨人类？很简单，他们的味道跟我们不一样。那点绝对不会搞错。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds2.Add(dbs3);
				DialogueBoxSentence dbs4 = new DialogueBoxSentence("除此之外，人类无法像我们一样施展魔法。而且他们真的很好杀！", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds2.Add(dbs4);
				RandomTalk.Add(ds2.ToArray());

				List<DialogueBoxSentence> ds3 = new List<DialogueBoxSentence>();
				DialogueBoxSentence dbs5 = new DialogueBoxSentence("我听说老四足终于发狂了。也难怪，毕竟经历这么多禁忌的实验。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds3.Add(dbs5);
				RandomTalk.Add(ds3.ToArray());

				List<DialogueBoxSentence> ds4 = new List<DialogueBoxSentence>();
				DialogueBoxSentence dbs6 = new DialogueBoxSentence("你知道我们上面住着什么，对吧？他们说恶魔是不允许爬到最顶端的。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
				ds4.Add(dbs6);
				RandomTalk.Add(ds4.ToArray());

				foreach (DialogueBoxSentence[] ds in RandomTalk)
					foreach (DialogueBoxSentence dbs in ds)
						dbs.InitializeWords();
			}

			// Exit goes in without sorting, so it stays the last slot of the stock built here;
			// AddItem refuses a second Exit.
			AddItem(new ShopItem(-1, ItemEnum.Exit, "退出", "再见！"), false);

			drawZ = 0;
			shopping = false;
			boughtSomething = false;
			shopItemsBackup = new List<ShopItem>();
			// GetRange gives a new list over the same entries, so Reset can rebuild shopItems even
			// after that list is cleared.
			shopItemsBackup = shopItems.GetRange(0, shopItems.Count);
		}

		/// <summary>
		/// Ends this instance's shopping state and restores the constructed stock: the current list
		/// is emptied and then replaced by a fresh copy of the backup. It does not touch
		/// GameManager.shopping or GameManager.pause.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			shopping = false;
			shopItems.Clear();
			shopItems = shopItemsBackup.GetRange(0, shopItemsBackup.Count);
			Animator.SetAnimation("idle1", true, false, 0);
		}

		/// <summary>
		/// An item already stocked only has its price replaced and the list is not resorted; a
		/// second Exit is ignored entirely and keeps its old price. Only a new entry is appended
		/// and, when sort is true, the list is reordered.
		/// </summary>
		public void AddItem(ShopItem newItem, bool sort = true)
		{
			if (newItem.item == ItemEnum.Exit)
			{
				for (int i = 0; i < shopItems.Count; i++)
					if (shopItems[i].item == ItemEnum.Exit)
						return;
			}

			for (int i = 0; i < shopItems.Count; i++)
			{
				if (shopItems[i].item == newItem.item)
				{
					shopItems[i].price = newItem.price;
					return;
				}
			}
			shopItems.Add(newItem);
			if (sort)
				SortItems();
		}

		public void RemoveItem()
		{

		}

		public void SortItems()
		{
			// Orders by ItemEnum value first and by price only when two entries share an item; two
			// entries of one item at 60 and 20 come out 20 then 60.
			shopItems.Sort(delegate (ShopItem a, ShopItem b)
			{
				int x = a.item.CompareTo(b.item);
				if (x != 0)
				{
					return x;
				}
				else
				{
					return a.price.CompareTo(b.price);
				}
			});
		}

		//returns false if you can't afford it or you already have the ability
		public bool BoughtItem(ShopItem itemToBuy)
		{
			// Affordability is checked against the selected slot rather than itemToBuy, so callers
			// must pass shopItems[index], as UpdateShopping does. In every branch gold is
			// subtracted only after the grant succeeds.
			if (!GameManager.CheckIfCanBuy(shopItems[index].price)) return false; //didn't buy

			if (shopType == ShopType.item)
			{
				int count = 1;
				// Axe purchases give three at once; every other item gives one.
				if (itemToBuy.item == ItemEnum.Axe) count = 3;

				if (itemToBuy.item == ItemEnum.ProTip)
				{
					ProTipItem();
					GameManager.AddGold(-itemToBuy.price);
					return true;
				}

				// GiveItem's result decides the sale; when it returns false no gold is taken and
				// the method falls through to false.
				if (GameManager.GetPlayer().GiveItem(itemToBuy.item, count)) //Success!
				{
					GameManager.AddGold(-itemToBuy.price);
					return true;
				}
			}
			else
			{
				if (itemToBuy.item == ItemEnum.ProTip)
				{
					ProTipItem();
					GameManager.AddGold(-itemToBuy.price);
					return true;
				}

				// A skill sells only if the player lacks it and meets its requirements;
				// PlayerDoesntHaveAbility is false for anything outside the seven skills, so such
				// items fail here.
				if (PlayerDoesntHaveAbility(itemToBuy.item) && CheckRequirements(itemToBuy.item))
				{
					GiveAbility(itemToBuy.item);
					GameManager.AddGold(-itemToBuy.price);
					RemoveItem();
					return true;
				}
			}

			return false; //didnt buy
		}

		/// <summary>
		/// Shows the next hint as a one-sentence dialogue and advances protipindex, wrapping it to
		/// 0 after the last hint; with eight hints, the ninth purchase shows the first again. Talk
		/// plays a voice clip just before the text starts.
		/// </summary>
		void ProTipItem()
		{
			DialogueBoxSentence[] ds = new DialogueBoxSentence[1];
			DialogueBoxSentence dbs = new DialogueBoxSentence(Hints[protipindex], ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
			dbs.InitializeWords();
			ds[0] = dbs;
			protipindex++;
			if (protipindex >= Hints.Count) protipindex = 0;
			Talk();
			DialogueBox.StartText(ds, Color.White);
		}

		bool PlayerDoesntHaveAbility(ItemEnum ability)
		{
			// Maps each sold skill to its powerup flag and returns true when that flag is off; any
			// other item returns false.
			switch (ability)
			{
				case ItemEnum.SkillDashLight: return !GameManager.GetPlayer().powerups.DashLight;
				case ItemEnum.SkillDashHeavy: return !GameManager.GetPlayer().powerups.DashHeavy;
				case ItemEnum.SkillHeavyCombo: return !GameManager.GetPlayer().powerups.HammerCombo;
				case ItemEnum.SkillHeavyAir: return !GameManager.GetPlayer().powerups.HammerAir;
				case ItemEnum.SkillRekka: return !GameManager.GetPlayer().powerups.SpearRekka;
				case ItemEnum.SkillKick: return !GameManager.GetPlayer().powerups.DiveKick;
				case ItemEnum.SkillKickUltra: return !GameManager.GetPlayer().powerups.DiveKickUber;
			}
			return false;
		}

		bool CheckRequirements(ItemEnum ability)
		{
			// Counts the four boss flags into a total from 0 to 4, which each skill compares
			// against its threshold, sometimes together with a kill count and an owned weapon or
			// prerequisite skill. For example, one boss, KillCount 120 and the hammer satisfy
			// SkillHeavyAir, while 99 kills would not.
			int bossesKilled = 0;
			if (GameManager.BossCentaurKilled) bossesKilled += 1;
			if (GameManager.BossRidgeKilled) bossesKilled += 1;
			if (GameManager.BossMonasteryKilled) bossesKilled += 1;
			if (GameManager.BossFinalKilled) bossesKilled += 1;

			switch (ability)
			{
				// bossesKilled is never negative, so this case always returns true.
				case ItemEnum.SkillDashLight: return bossesKilled >= 0;
				case ItemEnum.SkillDashHeavy: return bossesKilled >= 1;
				case ItemEnum.SkillHeavyCombo: return bossesKilled >= 1 && GameManager.GetPlayer().powerups.Hammer;
				case ItemEnum.SkillHeavyAir: return bossesKilled >= 1 && GameManager.KillCount >= 100 && GameManager.GetPlayer().powerups.Hammer;
				case ItemEnum.SkillRekka: return bossesKilled >= 2 && GameManager.GetPlayer().powerups.Spear;
				case ItemEnum.SkillKick: return GameManager.KillCount >= 50;
				case ItemEnum.SkillKickUltra: return bossesKilled >= 1 && GameManager.KillCount >= 100 && GameManager.GetPlayer().powerups.DiveKick;
			}
			// Items not listed, such as Exit, pass, so the skill store never shows them as locked.
			return true;
		}

		void GiveAbility(ItemEnum ability)
		{
			// Sets the powerup flag for the bought skill, including three dash skills this shop
			// does not stock, then lets GameManager.CheckPowerups react to the change.
			switch (ability)
			{
				case ItemEnum.SkillDashAir: GameManager.GetPlayer().powerups.AirDash = true; break;
				case ItemEnum.SkillDashUltra: GameManager.GetPlayer().powerups.DashUltra = true; break;
				case ItemEnum.SkillDashDodge: GameManager.GetPlayer().powerups.DashDodge = true; break;

				case ItemEnum.SkillDashLight: GameManager.GetPlayer().powerups.DashLight = true; break;
				case ItemEnum.SkillDashHeavy: GameManager.GetPlayer().powerups.DashHeavy = true; break;

				case ItemEnum.SkillHeavyAir: GameManager.GetPlayer().powerups.HammerAir = true; break;
				case ItemEnum.SkillHeavyCombo: GameManager.GetPlayer().powerups.HammerCombo = true; break;

				case ItemEnum.SkillRekka: GameManager.GetPlayer().powerups.SpearRekka = true; break;

				case ItemEnum.SkillKick: GameManager.GetPlayer().powerups.DiveKick = true; break;
				case ItemEnum.SkillKickUltra: GameManager.GetPlayer().powerups.DiveKickUber = true; break;
			}
			GameManager.CheckPowerups();
		}

		public override void Update()
		{
			Animator.Animate();
			// When the current idle ends, a true RNG.OneChanceIn(10) leads to a coin flip between
			// the two rarer idles; otherwise idle1 restarts.
			if (!Animator.playing)
			{
				if (RNG.OneChanceIn(10))
				{
					if (RNG.Coinflip())
						Animator.SetAnimation("idle2", true, false, 0);
					else
						Animator.SetAnimation("idle3", true, false, 0);
				}
				else
					Animator.SetAnimation("idle1", true, false, 0);
			}

			// Both flags are needed: the global one marks that a shop is open, the local one that
			// it is this shopkeeper's.
			if (GameManager.shopping && shopping)
				UpdateShopping();

			base.Update();
		}

		void UpdateShopping()
		{
			// Input is ignored while any dialogue is showing, so the greeting or hint text must be
			// dismissed before browsing.
			if (DialogueBox.Active)	return;

			if (PlayerInput.right.pressed) //Selection
			{
				// Selection wraps: with the eight slots of the item shop, right from index 7 goes
				// to 0, and left from 0 goes to 7.
				if (index + 1 < shopItems.Count)
					index += 1;
				else
					index = 0;
			}
			else if (PlayerInput.left.pressed)
			{
				if (index - 1 >= 0)
					index -= 1;
				else
					index = shopItems.Count - 1;
			}

			// The jump button confirms the selected slot: Exit closes, a failed purchase plays the
			// refusal clip, and a success plays the buy clip.
			if (PlayerInput.jump.pressed)
			{
				if (shopItems[index].item == ItemEnum.Exit)
				{
					StopShop();
					return;
				}
				if (!BoughtItem(shopItems[index]))
				{
					NoCanBuy();
					return;
				}
				// A successful ProTip already spoke through ProTipItem, so only other items get
				// the buy sound and mark boughtSomething.
				if (shopItems[index].item != ItemEnum.ProTip)
				{
					YesCanBuy();
					return;
				}
			}
			else if (PlayerInput.start.pressed || PlayerInput.EscPressed())
			{
				// Start or Esc leave without buying, the same as choosing Exit.
				StopShop();
			}
		}

		void StopShop()
		{
			// Clears pause and both shopping flags to hand control back; only the item shopkeeper
			// plays an annoyed clip, and only when the visit ended with no purchase.
			if (shopType == ShopType.item && !boughtSomething)
				AudioManager.PlaySound("Shop1Pissed", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false);
			GameManager.pause = false;
			GameManager.shopping = false;
			shopping = false;

			GameManager.GetPlayer().collisions.airTime = 1;
		}

		void NoCanBuy()
		{
			if (shopType == ShopType.item)
				AudioManager.PlaySound("Shop1No", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false);
			else
				AudioManager.PlaySound("Shop2No", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false);
		}

		void YesCanBuy()
		{
			boughtSomething = true;
			AudioManager.PlaySound("ShopBuy", RNG.GetF(0.9f, 1.0f), RNG.GetF(-0.1f, 0.1f), 0, false);
		}

		void Talk()
		{
			if (shopType == ShopType.item)
			{
				// RNG.GetI(1, 4) picks one of four voice clips; the two float arguments are drawn
				// from small ranges on each call, so repeated clips differ slightly.
				switch (RNG.GetI(1, 4))
				{
					case 1: AudioManager.PlaySound("Shop1Hmm", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false); break;
					case 2: AudioManager.PlaySound("Shop1Aha", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false); break;
					case 3: AudioManager.PlaySound("Shop1Question", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false); break;
					case 4: AudioManager.PlaySound("Shop1Yes", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false); break;
				}
			}
			else
			{
				switch (RNG.GetI(1, 4))
				{
					case 1: AudioManager.PlaySound("Shop2Aha", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false); break;
					case 2: AudioManager.PlaySound("Shop2Question", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false); break;
					case 3: AudioManager.PlaySound("Shop2Laugh", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false); break;
					case 4: AudioManager.PlaySound("Shop2Yes", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.05f, 0.05f), 0, false); break;
				}
			}
		}

		protected override void Interaction()
		{
			// Opens the shop: selection resets to the first slot, the game pauses, the player's
			// dialog state starts and their push and velocity are zeroed so they stand still. Talk
			// plays a voice clip and FirstTimeTalk then queues the greeting, which UpdateShopping
			// waits on before taking input.
			index = 0;
			shopping = true;
			GameManager.pause = true;
			GameManager.shopping = true;
			GameManager.GetPlayer().DialogStarted();
			GameManager.GetPlayer().pushVector = Vector2.Zero;
			GameManager.GetPlayer().Velocity = Vector2.Zero;
			boughtSomething = false;
			if (shopType == ShopType.ability)
				ClearAbilities();
			Talk();
			FirstTimeTalk();
		}

		void OtherTimeTalk()
		{

		}
		/// <summary>
		/// Filled in the constructor for the chosen shop type.
		/// </summary>
		List<string> Hints;
		List<DialogueBoxSentence[]> RandomTalk;
		/// <summary>
		/// Next Hints entry for ProTipItem; it carries over between visits and Reset leaves it
		/// unchanged.
		/// </summary>
		int protipindex = 0;

		void FirstTimeTalk()
		{
			// The long introduction plays once per game flag: TalkedToItemShop or
			// TalkedToAbilityShop is set first, so the next visit falls through to a random
			// RandomTalk entry. These introduction sentences are built and initialized on each
			// call that needs them, unlike RandomTalk.
			if (shopType == ShopType.item)
			{
				//first time talk
				if (!GameManager.TalkedToItemShop)
				{
					GameManager.TalkedToItemShop = true;
					List<DialogueBoxSentence> ds = new List<DialogueBoxSentence>();
					DialogueBoxSentence dbs1 = new DialogueBoxSentence("嗯？这是什么？这种地域里能有幸存者？这倒是出乎了我的医疗……", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs1);
					DialogueBoxSentence dbs2 = new DialogueBoxSentence("现在，别再烦我了，赶紧滚。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs2);
					DialogueBoxSentence dbs3 = new DialogueBoxSentence("……", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs3);
					DialogueBoxSentence dbs4 = new DialogueBoxSentence("……你还在这？你想怎样？", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs4);
					DialogueBoxSentence dbs5 = new DialogueBoxSentence("想要药剂？我看着像是有给你这样的人的药剂的人吗？", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs5);
					DialogueBoxSentence dbs6 = new DialogueBoxSentence("哎呦你看起来没在开玩笑。好吧，我或许有些……", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs6);
					foreach (DialogueBoxSentence dbs in ds)
						dbs.InitializeWords();
					DialogueBox.StartText(ds.ToArray(), Color.White);
				}
				else
				{
					DialogueBox.StartText(RNG.SelectRandom(RandomTalk), Color.White);
				}
			}

			else if (shopType == ShopType.ability)
			{			//first time talk
				if (!GameManager.TalkedToAbilityShop)
				{
					GameManager.TalkedToAbilityShop = true;
					List<DialogueBoxSentence> ds = new List<DialogueBoxSentence>();
					DialogueBoxSentence dbs1 = new DialogueBoxSentence("你好啊，恶魔伙计。我有好久没见生面孔了！", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs1);
					DialogueBoxSentence dbs2 = new DialogueBoxSentence("你问我是谁？难道你没有听过我的传说吗？", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs2);
					DialogueBoxSentence dbs3 = new DialogueBoxSentence("没有？你们村是不是刚通网线？", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs3);
					DialogueBoxSentence dbs4 = new DialogueBoxSentence("我是深渊的布鲁姆，人称千人敌，也是无数秘密的保有者。传说我窃取了一百个人的心脏，既是比喻也是字面意思。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs4);
					DialogueBoxSentence dbs5 = new DialogueBoxSentence("我可以教你古代恶魔作战技巧，但你得先证明自己有这个资格。", ContentBank.instance.mainFont54, talkColor, 0.15f, null, Vector2.Zero);
					ds.Add(dbs5);
					foreach (DialogueBoxSentence dbs in ds)
						dbs.InitializeWords();
					DialogueBox.StartText(ds.ToArray(), Color.White);
				}
				else
				{
					DialogueBox.StartText(RNG.SelectRandom(RandomTalk), Color.White);
				}
			}
		}

		void ClearAbilities()
		{
			// Only resets the selection to the first slot.
			index = 0;
		}

		protected override void DrawExtra(SpriteBatch spriteBatch)
		{
			// Draws the current animation frame, anchored by the animation's offset relative to
			// the bottom centre of the 49 by 57 box. With integer division Width / 2 is 24, so
			// origin.X is the offset X minus 25 and origin.Y is the offset Y minus 57. Nothing is
			// drawn when the animator returns no texture.
			texture = Animator.GetTexture();
			if (texture != null)
			{
				Vector2 origin = new Vector2(Animator.GetOffset().X - Width + (Width / 2), Animator.GetOffset().Y - Height);
				spriteBatch.Draw(texture, Position - new Vector2(1, 0), Animator.GetTextureRectangle(), drawColor, 0, origin, 1, SpriteEffects.None, drawZ);
			}
		}

		public override void DrawUI(SpriteBatch spriteBatch)
		{
			if (GameManager.shopping && shopping && !DialogueBox.Active)
			{
				// blink flips on every call where t is a multiple of 15, so the highlight shows
				// and hides for equal stretches.
				if (t % 15 == 0)
					blink = !blink;

				if (shopType == ShopType.item)
				{
					DrawPotionStore(spriteBatch);
				}
				else
				{
					DrawSkillStore(spriteBatch);
				}
			}
		}

		void DrawSkillStore(SpriteBatch spriteBatch)
		{
			// Draws a dark panel 252 by 104 around the camera position, shifted up 58, with a
			// title, then one 23-pixel slot per entry from left to right. Each slot stacks a frame
			// cell, the item's icon, a lock cell when requirements fail and the price beneath; the
			// selected slot also gets the description and a blinking highlight.
			Rect rect = new Rect(Camera.CameraPosition, 0, 0);
			rect.Enlarge(252, 104);
			rect.setOffset(0, -58);
			spriteBatch.Draw(ContentBank.instance.pixel, Collision.RectangleFromRect(rect), new Color(Color.Black, 0.8f));
			Debug.DrawBorder(spriteBatch, rect, 1, Color.White);

			FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, "你值得我教你吗？", rect.getTopCenter + new Vector2(0, 3), talkColor, Color.Black, 1, 0.2f, FontOffset.CenterXLeft);

			// The first slot starts 22 right of the panel's left centre and 24 above it; startPos
			// keeps that X for the description line.
			Vector2 drawPosition = rect.getLeftCenter;
			drawPosition.X += 22;
			drawPosition.Y -= 24;
			float startPos = drawPosition.X;

			for (int i = 0; i < shopItems.Count; i++)
			{
				// Cell 207 is the slot frame drawn under every icon; storeRectangle is shared, so
				// each step sets X before drawing.
				storeRectangle.X = 207;
				spriteBatch.Draw(skillstore, drawPosition, storeRectangle, Color.White);

				switch (shopItems[i].item)
				{
					// Icons sit in 23-pixel columns, so the n-th icon starts at 23 times n; an
					// unlisted item leaves X at 207 and draws the frame again.
					case ItemEnum.SkillDashLight: storeRectangle.X = 0; break;
					case ItemEnum.SkillDashHeavy: storeRectangle.X = 23; break;
					case ItemEnum.SkillHeavyCombo: storeRectangle.X = 46; break;
					case ItemEnum.SkillHeavyAir: storeRectangle.X = 69; break;

					case ItemEnum.SkillRekka: storeRectangle.X = 92; break;

					case ItemEnum.SkillKick: storeRectangle.X = 115; break;
					case ItemEnum.SkillKickUltra: storeRectangle.X = 138; break;

					case ItemEnum.ProTip: storeRectangle.X = 161; break;
					case ItemEnum.Exit: storeRectangle.X = 184; break;
				}

				Color drawColor = Color.White;
				bool shopThinksYouAreTooWeak = !(CheckRequirements(shopItems[i].item));
				// Greyed at half alpha when the skill is already owned or its requirements fail;
				// Exit and ProTip are left out of the ownership test, which would otherwise grey
				// them.
				if ((shopItems[i].item != ItemEnum.Exit && shopItems[i].item != ItemEnum.ProTip && !PlayerDoesntHaveAbility(shopItems[i].item)) || (shopThinksYouAreTooWeak)) drawColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				spriteBatch.Draw(skillstore, drawPosition, storeRectangle, drawColor);

				string descr = shopItems[i].description;
				string price = shopItems[i].price.ToString();
				// A locked skill shows ??? in place of its price and a replacement description,
				// with the lock cell drawn over its icon.
				if (shopThinksYouAreTooWeak)
				{
					storeRectangle.X = 253;
					spriteBatch.Draw(skillstore, drawPosition, storeRectangle, Color.White);

					descr = "你还不配" + shopItems[index].name + "……目前还不配。";
					price = "???";
				}

				// The price is centred 11.5 right of the slot, half its 23-pixel width, just
				// beneath it; Exit shows no price.
				if (shopItems[i].item != ItemEnum.Exit)
					FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, price, drawPosition + new Vector2(11.5f, 23), Color.White, Color.Black, 0.7f, 0.15f, FontOffset.CenterXLeft);
				if (index == i)
				{
					// The description is left-aligned 15 pixels left of the first slot and 38
					// below the row, so it stays in place as the selection moves.
					FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, descr, new Vector2(startPos - 2 - 13, drawPosition.Y + 38), Color.White, Color.Black, 0.7f, 0.15f, FontOffset.None);
					if (blink)
					{
						storeRectangle.X = 230;
						spriteBatch.Draw(skillstore, drawPosition, storeRectangle, new Color(Color.Orange, 0.5f));
					}
				}

				// 26 is the 23-pixel cell plus a 3-pixel gap, so the third slot starts 52 pixels
				// right of the first.
				drawPosition.X += 26;
			}
		}

		void DrawPotionStore(SpriteBatch spriteBatch)
		{
			// Same layout as DrawSkillStore on the potion texture, without the lock overlay; a
			// slot greys out when the player's matching subweapon is held and at its maximum
			// count.
			Rect rect = new Rect(Camera.CameraPosition, 0, 0);
			rect.Enlarge(252, 104);
			rect.setOffset(0, -58);
			spriteBatch.Draw(ContentBank.instance.pixel, Collision.RectangleFromRect(rect), new Color(Color.Black, 0.8f));
			Debug.DrawBorder(spriteBatch, rect, 1, Color.White);

			FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, "要点什么？", rect.getTopCenter + new Vector2(0, 3), talkColor, Color.Black, 1, 0.2f, FontOffset.CenterXLeft);

			Vector2 drawPosition = rect.getLeftCenter;
			drawPosition.X += 22;
			drawPosition.Y -= 24;
			float startPos = drawPosition.X;

			for (int i = 0; i < shopItems.Count; i++)
			{
				storeRectangle.X = 207;
				spriteBatch.Draw(potionstore, drawPosition, storeRectangle, Color.White);

				switch (shopItems[i].item)
				{
					case ItemEnum.PotionHealth: storeRectangle.X = 0; break;
					case ItemEnum.PotionStamina: storeRectangle.X = 23; break;
					case ItemEnum.PotionAntidote: storeRectangle.X = 46; break;
					case ItemEnum.PotionRevive: storeRectangle.X = 69; break;
					case ItemEnum.Shield: storeRectangle.X = 92; break;
					case ItemEnum.Axe: storeRectangle.X = 115; break;
					case ItemEnum.Boomerang: storeRectangle.X = 138; break;
					case ItemEnum.ProTip: storeRectangle.X = 161; break;
					case ItemEnum.Exit: storeRectangle.X = 184; break;
				}
				Color drawColor = Color.White;
				if (shopItems[i].item != ItemEnum.Exit && shopItems[i].item != ItemEnum.ProTip)
				{
					SubWeapon sub = GameManager.GetPlayer().GetSub(shopItems[i].item);
					// A result whose sub is None counts as not held, so the slot stays bright.
					if (sub.sub != ItemEnum.None && sub.count >= sub.countMax)
						drawColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
				spriteBatch.Draw(potionstore, drawPosition, storeRectangle, drawColor);

				if (shopItems[i].item != ItemEnum.Exit)
					FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, shopItems[i].price.ToString(), drawPosition + new Vector2(11.5f, 23), Color.White, Color.Black, 0.7f, 0.15f, FontOffset.CenterXLeft);
				if (index == i)
				{
					FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, shopItems[i].description, new Vector2(startPos - 2 - 13, drawPosition.Y + 38), Color.White, Color.Black, 0.7f, 0.15f, FontOffset.None);
					if (blink)
					{
						storeRectangle.X = 230;
						spriteBatch.Draw(potionstore, drawPosition, storeRectangle, new Color(Color.Orange, 0.5f));
					}
				}

				drawPosition.X += 26;
			}
		}

		public string CountOutOfMaxCount(ItemEnum itemToCheck)
		{
			// Formats the held subweapon as count/max, so 2 of 3 gives 2/3; Exit, None and items
			// not found in player.subweapons give an empty string.
			if (itemToCheck == ItemEnum.Exit || itemToCheck == ItemEnum.None) return "";

			else
			{
				SubWeapon itemInHand = player.subweapons.Find(a => a.sub == itemToCheck);
				if (itemInHand != null)
					return itemInHand.count + "/" + itemInHand.countMax;
			}
			return "";
		}

		public bool CheckIfItemIsNotAvailable(ItemEnum itemToCheck)
		{
			// True when a held subweapon is at its maximum or, for items not held, when
			// PlayerDoesntHaveAbility is false, which covers owned skills and also every item
			// outside the seven skills; Exit and None always give false.
			if (itemToCheck == ItemEnum.Exit || itemToCheck == ItemEnum.None) return false;

			else
			{
				SubWeapon itemInHand = player.subweapons.Find(a => a.sub == itemToCheck);
				if (itemInHand != null)
					return (itemInHand.count >= itemInHand.countMax);
				else
					return !PlayerDoesntHaveAbility(itemToCheck);
			}
		}
	}
}
