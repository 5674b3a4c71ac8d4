/*
 * Shows a horizontal row of number images, 0 through MaxNumber, cut from one sprite strip, lets
 * the player step a highlighted choice left or right, and animates each change. At rest the
 * decided number is drawn at full size, its neighbours at a middle size and the rest at a minimum
 * size, with images overlapping and the row sliding while it moves. Callers size the row through
 * MaxNumber, Initialize or DataInitialize, call LoadContent, then call Update and Draw each frame;
 * the flags IsBegin, IsStop and IsActive choose whether Update fades in, fades out or handles
 * movement. After a choice, DecisionNumberAnimation runs a wait and a fade-out, and
 * GetDecisionNumber reports the result.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using WELBEDOR.GameManager;

namespace WELBEDOR.GameUtility
{
	/// <summary>
	/// 数字選択
	/// </summary>
	public class NumberSelector
	{
		#region Enum
		/// <summary>
		/// The values double as cell indexes in the cursor image: Left uses the 32-pixel cell at x
		/// 0 and Right the cell at x 32.
		/// </summary>
		public enum CursorDir
		{
			Left,
			Right,
		}
		#endregion

		#region Member

		SpriteBatch spriteBatch = null;
		Texture2D Texture = null;
		string TexturePath;

		/// <summary>
		/// Highest selectable number; the per-number arrays are sized from it only when an
		/// Initialize overload or DataInitialize runs, not by this setter.
		/// </summary>
		private int maxNumber = 0;
		public int MaxNumber
		{
			get { return maxNumber; }
			set { maxNumber = value; }
		}

		Vector2 position;
		public Vector2 Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Centre point for the arrows; CursorDraw places each arrow 100 pixels to one side of it.
		/// </summary>
		public Vector2 BackImagePosition { get; set; }

		/// <summary>
		/// Vertical lift of the decided number, subtracted from its y in Draw and from the back
		/// image's y.
		/// </summary>
		float subPositionY = 0;

		/// <summary>
		/// Alpha targets on a 0-255 byte scale. Because middleAlpha, minAlpha and zeroAlpha are all
		/// 0, only the target number keeps a non-zero alpha once the fades settle.
		/// </summary>
		private const float maxAlpha = 255;
		private const float middleAlpha = 0;
		private const float minAlpha = 0;
		private const float zeroAlpha = 0;
		/// <summary>
		/// Fixed alpha step per Update in AlphaCalculation, independent of elapsed time: starting
		/// from 0, the target reaches 255 on the 11th call.
		/// </summary>
		private const int alphaValue = 25;
		private const int minMagnification = 2;
		private const float moveAnimPosY = 0;

		/// <summary>
		/// DecisionNumber is where the row rests; TargetNumber differs from it only while IsMove is
		/// true.
		/// </summary>
		private int DecisionNumber = 0;		//!< 決定してる数字
		private int TargetNumber = 0;		//!< 動かしてる数字

		/// <summary>
		/// Idle milliseconds after a choice; it is reset only when the final fade-out finishes.
		/// </summary>
		int stopWaitCount;

		/// <summary>
		/// Update runs one mode per frame in this priority: IsBegin fades in, otherwise IsStop
		/// fades out, otherwise IsActive handles blinking and movement.
		/// </summary>
		public bool IsBegin { get; set; }
		public bool IsStop { get; set; }
		public bool IsIdle { get; private set; }
		public bool IsDecisionAnimation { get; set; }
		public bool IsMove { get; private set; }
		public bool IsActive { get; set; }

		/// <summary>
		/// Horizontal slide offset added to every number while moving; it returns to 0 once the
		/// move settles.
		/// </summary>
		int MoveDrawPosition = 0;

		private Rectangle[] ImageSize = null;
		private float[] ImageAlpha = null;

		Rectangle ImageMaxSize = Rectangle.Empty;
		Rectangle ImageMiddleSize = Rectangle.Empty;
		Rectangle ImageMinSize = Rectangle.Empty;

		/// <summary>
		/// calculationValue is the pixel step per resize call, the two move values are slide steps
		/// per frame, and piledValue is the overlap in pixels between neighbouring images; all four
		/// are set through Initialize(int, int, int, int).
		/// </summary>
		int calculationValue = 3;
		int moveNormalValue = 5;
		int moveLargeValue = 8;
		int piledValue = 10;

		/// <summary>
		/// Per-number done flags, rebuilt on every FadeIn and FadeOut call; a fade ends only when
		/// every flag is true.
		/// </summary>
		bool[] isFinish = null;

		readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(250);
		readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds(85);
		readonly TimeSpan decFadeOutTime = TimeSpan.FromMilliseconds(85);
		readonly TimeSpan stopWaitTime = TimeSpan.FromMilliseconds(500);
		readonly TimeSpan moveEndTime = TimeSpan.FromMilliseconds(120);

		#region シャーロットの背景・ｶｰｿﾙ

		Texture2D backImage;
		float backImageAlpha = 0;

		Texture2D cursorImage;
		float cursorImageAlpha = 0;
		/// <summary>
		/// Wraps to zero after 1000 ms in Update, and Draw shows the arrows only while it is past
		/// 500 ms, so they are off for the first half of each second and on for the second.
		/// </summary>
		TimeSpan cursorTimeCounter;
		readonly Vector2 cursorLeftPosition = new Vector2(-100, 0);
		readonly Vector2 cursorRightPosition = new Vector2(100, 0);
		readonly Rectangle cursorSourceRect = new Rectangle(0, 0, 32, 32);
		readonly TimeSpan intervalCursorBlink = TimeSpan.FromMilliseconds(1000);
		readonly TimeSpan popCursorBlink = TimeSpan.FromMilliseconds(500);

		#endregion
	
		#endregion

		/// <param name="width">画像のサイズ二分割したもの用意</param>
		/// <param name="height">画像のサイズ二分割したもの用意</param>
		public NumberSelector(string path, int width, int height)
		{
			maxNumber = 0;

			TexturePath = path;

			ImageMaxSize.Width	= width;
			ImageMaxSize.Height	= height;

			ImageMiddleSize.Width	= width - width / minMagnification / minMagnification;
			ImageMiddleSize.Height	= height - height / minMagnification / minMagnification;

			ImageMinSize.Width	= width / minMagnification;
			ImageMinSize.Height	= height / minMagnification;
		}

		public void LoadContent(ScreenManager screenManager, ContentManager content)
		{
			// This SpriteBatch belongs to the instance and is released by Dispose; the textures
			// stay with the ContentManager.
			spriteBatch = new SpriteBatch(screenManager.GraphicsDevice);

			Texture = content.Load<Texture2D>(TexturePath);

			backImage = content.Load<Texture2D>("Game2DTexture\\Fukidashi");
			cursorImage = content.Load<Texture2D>("Game2DTexture\\NumselCursor");

			// The arrays are sized from maxNumber as it stands now, so they hold a single entry
			// unless MaxNumber was set earlier or a later Initialize(int) or DataInitialize
			// resizes them.
			Initialize();
		}

		public void Dispose()
		{
			if (spriteBatch != null)
			{
				spriteBatch.Dispose();
				spriteBatch = null;
			}
		}

		/// <summary>
		/// ｽﾀｰﾄ
		/// </summary>
		public void Initialize()
		{
			// Resets the position, alphas and sizes, but unlike Initialize(int) it leaves the
			// IsBegin, IsStop and IsActive flags as they are.
			DecisionNumber = 0;
			MoveDrawPosition = 0;
			TargetNumber = DecisionNumber;
			IsMove = false;

			backImageAlpha = 0;
			cursorImageAlpha = 0;
			cursorTimeCounter = TimeSpan.Zero;

			ImageSize = new Rectangle[maxNumber + 1];
			ImageAlpha = new float[maxNumber + 1];
			isFinish = new bool[maxNumber + 1];

			// Starting layout for a rest at 0: index 0 at full size, index 1 at the middle size
			// and the rest at the minimum size, all invisible until FadeIn.
			for (int i = 0; i <= maxNumber; i++)
			{
				ImageSize[i].Width	= ImageMinSize.Width;
				ImageSize[i].Height	= ImageMinSize.Height;

				ImageAlpha[i] = 0;

				isFinish[i] = false;

				if (i == DecisionNumber)
				{
					ImageSize[i].Width = ImageMaxSize.Width;
					ImageSize[i].Height = ImageMaxSize.Height;
				}

				if (Math.Abs(i - DecisionNumber) == 1)
				{
					ImageSize[i].Width  = ImageMiddleSize.Width;
					ImageSize[i].Height = ImageMiddleSize.Height;
				}
			}
		}

		/// <summary>
		/// Same reset as Initialize() with a new maxNumber, and it also clears the mode flags;
		/// MoveDrawPosition is left unchanged.
		/// </summary>
		public void Initialize(int maxNumber)
		{
			this.maxNumber = maxNumber;

			DecisionNumber = 0;
			TargetNumber = DecisionNumber;
			IsMove = false;
			IsStop = false;
			IsBegin = false;
			IsActive = false;

			backImageAlpha = 0;
			cursorImageAlpha = 0;
			cursorTimeCounter = TimeSpan.Zero;

			ImageSize = new Rectangle[maxNumber + 1];
			ImageAlpha = new float[maxNumber + 1];
			isFinish = new bool[maxNumber + 1];

			for (int i = 0; i <= maxNumber; i++)
			{
				ImageSize[i].Width	= ImageMinSize.Width;
				ImageSize[i].Height	= ImageMinSize.Height;

				ImageAlpha[i] = 0;

				isFinish[i] = false;

				if (i == DecisionNumber)
				{
					ImageSize[i].Width = ImageMaxSize.Width;
					ImageSize[i].Height = ImageMaxSize.Height;
				}

				if (Math.Abs(i - DecisionNumber) == 1)
				{
					ImageSize[i].Width  = ImageMiddleSize.Width;
					ImageSize[i].Height = ImageMiddleSize.Height;
				}
			}
		}

		/// <summary>
		/// Replaces only the step sizes and touches no arrays or flags, so the order of calls
		/// relative to the other overloads does not matter.
		/// </summary>
		public void Initialize(int CalValue, int moveNormal, int moveLarge, int piled)
		{
			calculationValue = CalValue;
			moveNormalValue  = moveNormal;
			moveLargeValue   = moveLarge;
			piledValue       = piled;
		}

		/// <summary>
		/// 決定する前に呼び出してくだされ
		/// </summary>
		/// <param name="maxNumber"></param>
		public void DataInitialize(int maxNumber)
		{
			// Like Initialize(int), but it keeps IsBegin, IsStop, IsActive and MoveDrawPosition,
			// so the numbers can be reset without leaving the current mode.
			this.maxNumber = maxNumber;

			DecisionNumber = 0;
			TargetNumber = DecisionNumber;
			IsMove = false;

			backImageAlpha = 0;
			cursorImageAlpha = 0;
			cursorTimeCounter = TimeSpan.Zero;

			ImageSize = new Rectangle[maxNumber + 1];
			ImageAlpha = new float[maxNumber + 1];

			isFinish = new bool[maxNumber + 1];

			for (int i = 0; i <= maxNumber; i++)
			{
				ImageSize[i].Width = ImageMinSize.Width;
				ImageSize[i].Height = ImageMinSize.Height;

				ImageAlpha[i] = 0;

				isFinish[i] = false;

				if (i == DecisionNumber)
				{
					ImageSize[i].Width = ImageMaxSize.Width;
					ImageSize[i].Height = ImageMaxSize.Height;
				}

				if (Math.Abs(i - DecisionNumber) == 1)
				{
					ImageSize[i].Width = ImageMiddleSize.Width;
					ImageSize[i].Height = ImageMiddleSize.Height;
				}
			}
		}


		/// <summary>
		/// ﾌｪｰﾄﾞｲﾝ
		/// </summary>
		public void FadeIn(GameTime gameTime)
		{

			#region シャーロットの背景・ｶｰｿﾙﾌｪｰﾄﾞｲﾝ

			// Time-based rate of 255 per 250 ms, about 17 alpha per 16.7 ms frame, so the back
			// image and cursor fill in about 15 frames.
			float lsvInAlpha = maxAlpha / (float)fadeInTime.TotalMilliseconds;

			backImageAlpha += lsvInAlpha * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			cursorImageAlpha += lsvInAlpha * (float)gameTime.ElapsedGameTime.TotalMilliseconds;


			if (backImageAlpha >= 255)
			{
				backImageAlpha = 255;
			}
			if (cursorImageAlpha >= 255)
			{
				cursorImageAlpha = 255;
			}

			#endregion


			// Only TargetNumber fades up. Neighbours at distance 1 and 2 move at a rate of zero
			// and are pinned to zeroAlpha on the first call, and numbers farther away count as
			// done.
			for (int i = 0; i <= maxNumber; i++)
			{
				isFinish[i] = false;

				if (i == TargetNumber)
				{

					float value = maxAlpha / (float)fadeInTime.TotalMilliseconds;
					ImageAlpha[i] += value * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

					if (ImageAlpha[i] >= maxAlpha)
					{
						ImageAlpha[i] = maxAlpha;
						isFinish[i] = true;
					}
				}

				else if (Math.Abs(i - TargetNumber) == 1)
				{
					float value = zeroAlpha / (float)fadeInTime.TotalMilliseconds;
					ImageAlpha[i] += value * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

					if (ImageAlpha[i] >= zeroAlpha)
					{
						ImageAlpha[i] = zeroAlpha;
						isFinish[i] = true;
					}
				}

				else if (Math.Abs(i - TargetNumber) == 2)
				{
					float value = zeroAlpha / (float)fadeInTime.TotalMilliseconds;
					ImageAlpha[i] += value * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

					if (ImageAlpha[i] >= zeroAlpha)
					{
						ImageAlpha[i] = zeroAlpha;
						isFinish[i] = true;
					}
				}

				else
				{
					isFinish[i] = true;
				}
			}


			// Any unfinished number keeps IsBegin set, so Update calls FadeIn again next frame.
			for (int i = 0; i <= maxNumber; i++)
			{
				if (isFinish[i] == false)
				{
					return;
				}
			}

			// Hands off to the active mode and snaps the back image and cursor to full alpha.
			IsBegin = false;
			IsActive = true;

			backImageAlpha = maxAlpha;
			cursorImageAlpha = maxAlpha;

		}


		/// <summary>
		/// ﾒﾆｭｰに戻る時
		/// </summary>
		/// <param name="flag"></param>
		/// 決定数字以外も消える用
		/// <returns></returns>
		public bool FadeOut(GameTime gameTime, bool flag)
		{
			// The cursor fades at the same rate of 255 per 250 ms as FadeIn.
			float value = maxAlpha / (float)fadeInTime.TotalMilliseconds;
			cursorImageAlpha -= value * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			if (cursorImageAlpha <= 0)
			{
				cursorImageAlpha = 0;
			}


			for (int i = 0; i <= maxNumber; i++)
			{
				isFinish[i] = false;


				// With flag true, the target number and the back image fade at 255 per 85 ms,
				// about five frames; with flag false, the target stays as drawn and counts as
				// done, so only the cursor fades.
				if (i == TargetNumber)
				{
					if (flag)
					{
						value = maxAlpha / (float)decFadeOutTime.TotalMilliseconds;
						ImageAlpha[i] -= value * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
						backImageAlpha -= value * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

						if (backImageAlpha <= 0)
						{
							backImageAlpha = 0;
						}

						if (ImageAlpha[i] <= minAlpha)
						{
							ImageAlpha[i] = minAlpha;
							backImageAlpha = 0;
							isFinish[i] = true;
						}
					}
					else
					{
						isFinish[i] = true;
					}
				}

				else if (Math.Abs(i - TargetNumber) == 1)
				{
					value = zeroAlpha / (float)fadeOutTime.TotalMilliseconds;
					ImageAlpha[i] -= value * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

					if (ImageAlpha[i] <= zeroAlpha)
					{
						ImageAlpha[i] = zeroAlpha;
						isFinish[i] = true;
					}
				}

				else if (Math.Abs(i - TargetNumber) == 2)
				{
					value = zeroAlpha / (float)fadeOutTime.TotalMilliseconds;
					ImageAlpha[i] -= value * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

					if (ImageAlpha[i] <= zeroAlpha)
					{
						ImageAlpha[i] = zeroAlpha;
						isFinish[i] = true;
					}
				}

				else
				{
					isFinish[i] = true;
				}
			}

			for (int i = 0; i <= maxNumber; i++)
			{
				if (isFinish[i] == false)
				{
					return false;
				}
			}

			// Once every number is done, the selector leaves all modes, so Update does nothing
			// further until a caller sets a flag again.
			IsIdle = false;
			IsActive = false;
			IsStop = false;

			cursorImageAlpha = 0;

			return true;
		}


		/// <summary>
		/// 決定後の素数縮小の
		/// </summary>
		/// <param name="gameTime"></param>
		public bool DecisionNumberAnimation(GameTime gameTime)
		{
			// Phase one, while IsDecisionAnimation is set: the cursor fades through FadeOut(false)
			// and subPositionY steps toward 0. With moveAnimPosY at 0 the step is 0, so from a
			// subPositionY of 0 this phase ends on its first call.
			if (IsDecisionAnimation)
			{
				FadeOut(gameTime, false);

				float value = moveAnimPosY / (float)moveEndTime.TotalMilliseconds;
				subPositionY += value * gameTime.ElapsedGameTime.Milliseconds;

				if (subPositionY >= 0)
				{
					IsDecisionAnimation = false;
					IsIdle = true;
				}
			}

			else if (IsIdle)
			{
				// Phase two counts idle milliseconds. After more than 500 ms, FadeOut(true) runs
				// on each call until it finishes; the counters then reset, and true is returned on
				// that call only, since FadeOut has cleared IsIdle.
				stopWaitCount += gameTime.ElapsedGameTime.Milliseconds;

				if (stopWaitCount > stopWaitTime.TotalMilliseconds)
				{
					if (FadeOut(gameTime, true))
					{
						stopWaitCount = 0;
						subPositionY = 0;

						return true;
					}
				}
			}

			return false;
		}

		public int GetDecisionNumber()
		{
			return DecisionNumber;
		}


		/// <summary>
		/// 移動中は反応しないように_目標数値？
		/// </summary>
		public void AddTargetNumber()
		{
			// The call is ignored while a move runs, so steps cannot queue. At MaxNumber the clamp
			// keeps TargetNumber equal to DecisionNumber, so no sound plays and no move starts.
			if (IsMove == false)
			{
				TargetNumber++;

				if (TargetNumber > maxNumber)
				{
					TargetNumber = maxNumber;
				}

				if (DecisionNumber != TargetNumber)
				{
					GameSound.PlaySe(GameSound.Se.Select);

					IsMove = true;
				}
			}
		}


		public void SubTargetNumber()
		{
			if (IsMove == false)
			{
				TargetNumber--;

				if (TargetNumber < 0)
				{
					TargetNumber = 0;
				}

				if (DecisionNumber != TargetNumber)
				{
					GameSound.PlaySe(GameSound.Se.Select);

					IsMove = true;
				}
			}
		}

		/// <summary>
		/// マウスからの自動移動用
		/// </summary>
		public void SubAutoTargetNumber()
		{
			// Same as SubTargetNumber but without the selection sound.
			if (IsMove == false)
			{
				TargetNumber--;

				if (TargetNumber < 0)
				{
					TargetNumber = 0;
				}

				if (DecisionNumber != TargetNumber)
				{
					IsMove = true;
				}
			}
		}

		//#####################################################
		/// <summary>
		/// 画像を広げる
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="targetRect"></param>
		bool RectExpansion(ref Rectangle rect, Rectangle targetRect)
		{
			// Grows by calculationValue per call and returns true once both sides reach the
			// target: with a step of 3, going from 50 to 75 takes nine calls (74, then 77 clamped
			// to 75).
			rect.Width  += calculationValue;
			rect.Height += calculationValue;

			if (rect.Width > targetRect.Width)
			{
				rect.Width = targetRect.Width;
			}
			if (rect.Height > targetRect.Height)
			{
				rect.Height = targetRect.Height;
			}

			if (rect.Width == targetRect.Width
			&&  rect.Height == targetRect.Height)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 画像を縮める
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="targetRect"></param>
		bool RectReduction(ref Rectangle rect, Rectangle targetRect)
		{
			// Mirror of RectExpansion; a rect already smaller than the target is clamped up to it
			// and returns true at once.
			rect.Width  -= calculationValue;
			rect.Height -= calculationValue;

			if (rect.Width < targetRect.Width)
			{
				rect.Width = targetRect.Width;
			}
			if (rect.Height < targetRect.Height)
			{
				rect.Height = targetRect.Height;
			}

			if (rect.Width == targetRect.Width
			&&  rect.Height == targetRect.Height)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// ｱﾙﾌｧ値の変化計算
		/// </summary>
		/// <param name="alpha"></param>
		/// <param name="number"></param>
		/// <param name="targetNumber"></param>
		void AlphaCalculation(ref float alpha, int number, int targetNumber)
		{
			// Moves alpha by a fixed 25 toward a level chosen by distance from targetNumber: 255
			// at distance 0, middleAlpha at 1, minAlpha at 2, and down toward minAlpha beyond
			// that.
			int cal = Math.Abs(number - targetNumber);

			switch (cal)
			{

				//目標値の上の階層内のｱﾙﾌｧ値の変化
				case 0:
					{
						alpha = alpha + alphaValue;

						if (alpha >= maxAlpha)
						{
							alpha = maxAlpha;
						}
						break;
					}

				//目標値隣のｱﾙﾌｧ値の上昇の変化
				case 1:
					{
						if (middleAlpha > alpha)
						{
							alpha = alpha + alphaValue;

							if (alpha >= middleAlpha)
							{
								alpha = middleAlpha;
							}
						}
						else if (middleAlpha < alpha)
						{
							alpha = alpha - alphaValue;

							if (alpha <= middleAlpha)
							{
								alpha = middleAlpha;
							}
						}

						break;
					}

				//遠くのｱﾙﾌｧ値の下降の変化
				case 2:
					{
						if (minAlpha > alpha)
						{
							alpha = alpha + alphaValue;

							if (alpha >= minAlpha)
							{
								alpha = minAlpha;
							}
						}
						else if (minAlpha < alpha)
						{
							alpha = alpha - alphaValue;

							if (alpha <= minAlpha)
							{
								alpha = minAlpha;
							}
						}
						break;
					}

				default:
					{
						alpha = alpha - alphaValue;

						if (alpha <= minAlpha)
						{
							alpha = minAlpha;
						}
						break;
					}
			}
		}
		//#####################################################

		public void Update(GameTime gameTime)
		{
			//ﾌｪｰﾄﾞｲﾝ
			if (IsBegin)
			{
				FadeIn(gameTime);
			}
			else if (IsStop)
			{
				FadeOut(gameTime, true);
			}
			else if (IsActive)
			{
				// カーソル点滅
				cursorTimeCounter += gameTime.ElapsedGameTime;
				if (cursorTimeCounter > intervalCursorBlink)
				{
					cursorTimeCounter = TimeSpan.Zero;
				}

				//移動アニメーション
				if (IsMove)
				{
					// Slides left for a higher target and right for a lower one, every frame until
					// the resize settles. Leaving 0 to the right, or moving from 1 to 0, uses the
					// larger step; in Draw that change shifts the row's left offset by
					// ImageMiddleSize.Width - piledValue instead of ImageMinSize.Width -
					// piledValue.
					if (TargetNumber > DecisionNumber)
					{
						if (DecisionNumber != 0)
						{
							MoveDrawPosition -= moveNormalValue;
						}
						else
						{
							MoveDrawPosition -= moveLargeValue;
						}

					}
					else if (TargetNumber < DecisionNumber)
					{
						if (DecisionNumber != 1)
						{
							MoveDrawPosition += moveNormalValue;
						}
						else
						{
							MoveDrawPosition += moveLargeValue;
						}
					
					}

					//******************************
					//ｸﾞﾗﾌｨｯｸ関連処理

					for (int i = 0; i <= maxNumber; i++)
					{
						//ｱﾙﾌｧ
						AlphaCalculation(ref ImageAlpha[i], i, TargetNumber);
					}

					// Four resizes settle the move: the old decision shrinks to the middle size,
					// the target grows to full size, the old decision's neighbour on the far side
					// shrinks to the minimum, and the target's next neighbour onward grows to the
					// middle size. A side past either end of the row counts as done.
					bool RectFinish_1 = false;
					bool RectFinish_2 = false;
					bool RectFinish_3 = false;
					bool RectFinish_4 = false;

					RectFinish_1 = RectReduction(ref ImageSize[DecisionNumber], ImageMiddleSize);
					RectFinish_2 = RectExpansion(ref ImageSize[TargetNumber], ImageMaxSize);

					if (TargetNumber > DecisionNumber)
					{
						if (DecisionNumber > 0)
						{
							RectFinish_3 = RectReduction(ref ImageSize[DecisionNumber - 1], ImageMinSize);
						}
						else
						{
							RectFinish_3 = true;
						}

						if (TargetNumber < maxNumber)
						{
							RectFinish_4 = RectExpansion(ref ImageSize[TargetNumber + 1], ImageMiddleSize);
						}
						else
						{
							RectFinish_4 = true;
						}
					}
					else if (TargetNumber < DecisionNumber)
					{
						if (DecisionNumber < maxNumber)
						{
							RectFinish_3 = RectReduction(ref ImageSize[DecisionNumber + 1], ImageMinSize);
						}
						else
						{
							RectFinish_3 = true;
						}

						if (TargetNumber > 0)
						{
							RectFinish_4 = RectExpansion(ref ImageSize[TargetNumber - 1], ImageMiddleSize);
						}
						else
						{
							RectFinish_4 = true;
						}
					}

					if (RectFinish_1)
					{
						if (RectFinish_2)
						{
							if (RectFinish_3)
							{
								if (RectFinish_4)
								{
									// Once all four finish, the target becomes the rest position
									// and the slide resets, because Draw rebuilds the left offset
									// from the new DecisionNumber.
									DecisionNumber = TargetNumber;
									IsMove = false;
									MoveDrawPosition = 0;
								}
							}
						}
					}
					//*************************************
				}
			}
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			// Lays the images out left to right from Position, each one overlapping the previous
			// by piledValue.
			Vector2 Pos = position;

			for (int i = 0; i <= maxNumber; i++)
			{
				// Centres each image vertically within the full-size height: a 50-high image in a
				// 100-high cell sits 25 pixels lower.
				int y = (int)Pos.Y + ((ImageMaxSize.Height - ImageSize[i].Height) / 2);
				int x = (int)Pos.X + MoveDrawPosition;

				// Pulls the row left by the widths, less overlap, of every image before the
				// decided one at rest (one middle size, the others minimum size), so the decided
				// number's left edge lands at Position.X plus MoveDrawPosition. For DecisionNumber
				// 3, with sizes 75 and 50 and an overlap of 10: 65 + 40 × 2 = 145.
				if (DecisionNumber > 0)
				{
					x -= (ImageMiddleSize.Width - piledValue);

					if (DecisionNumber - 1 > 0)
					{
						//遅くしよう
						x -= (ImageMinSize.Width - piledValue) * (DecisionNumber - 1);
					}
				}

				if (i == DecisionNumber)
				{
					y -= (int)subPositionY;
				}

				Rectangle rect = Rectangle.Empty;
				rect.X = x;
				rect.Y = y;

				rect.Width  = ImageSize[i].Width;
				rect.Height = ImageSize[i].Height;

				// Layer depth is 1 - 1/(1 + distance): 0 for the decided number, 0.5 next to it
				// and about 0.67 two away. Under BackToFront sorting, lower depths draw on top, so
				// the decided number covers its overlapping neighbours.
				DrawNumber(spriteBatch, i, rect, (int)ImageAlpha[i]
					, 1.0f - (1.0f / (1.0f + Math.Abs(i - DecisionNumber))));

				//ﾄﾞﾝﾄﾞﾝ次の素数の左側のX位置に設定
				Pos.X += ImageSize[i].Width - piledValue;
			}

			//左右カーソル描画
			if (cursorTimeCounter > popCursorBlink)
			{
				// Arrows hide at the ends of the row: there is no left arrow at 0 and no right
				// arrow at MaxNumber.
				if ( TargetNumber != 0 )
				{
					CursorDraw(spriteBatch, BackImagePosition, cursorLeftPosition, CursorDir.Left);
				}
				if ( TargetNumber != MaxNumber )
				{
					CursorDraw(spriteBatch, BackImagePosition, cursorRightPosition, CursorDir.Right);
				}
			}
		}

		//-----------------------------------------------------
		public void Draw(ScreenManager screenManager)
		{
			// SaveState has SpriteBatch restore the device state it changed at End, and
			// SpriteBatchHelper.Restore then runs on the device.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
			Draw(spriteBatch);
			spriteBatch.End();

			SpriteBatchHelper.Restore(screenManager.GraphicsDevice);
		}

		//-----------------------------------------------------
		private void DrawNumber(SpriteBatch spriteBatch, int Number, Rectangle rect, int alpha, float layer)
		{
			//--
			Color c = Color.White;
			c.A = (byte)alpha;

			Rectangle r_t = Rectangle.Empty;
			// Source cells lie side by side in the strip at full width: number 4 with a width of
			// 100 reads x 400 to 500.
			r_t.X = ImageMaxSize.Width * Number;
			r_t.Y = 0;
			r_t.Width = ImageMaxSize.Width;
			r_t.Height = ImageMaxSize.Height;

			spriteBatch.Draw(
				Texture, 
				rect, 
				r_t, 
				c,
				0.0f,
				Vector2.Zero,
				SpriteEffects.None,
				layer);
		}

		//---------------------------------------------------
		private void BackImageDraw(Vector2 position, SpriteBatch spriteBatch)
		{
			Vector2 pos = Vector2.Zero;
			// Centres the back image on position and lifts it by subPositionY along with the
			// decided number; a depth of 1.0 puts it behind every other sprite in the batch.
			pos.X = position.X - (backImage.Width/2);
			pos.Y = position.Y - subPositionY - (backImage.Height/2);

			Rectangle rect = Rectangle.Empty;
			rect.Width = backImage.Width;
			rect.Height = backImage.Height;

			// ﾌｪｰﾄﾞ設定
			Color c = Color.White;
			c.A = (byte)backImageAlpha;

			spriteBatch.Draw(
				backImage,
				pos,
				rect,
				c,
				0,
				Vector2.Zero,
				1.0f,
				SpriteEffects.None,
				1.0f
			);
		}

		//---------------------------------------------------
		private void CursorDraw(SpriteBatch spriteBatch, Vector2 position, Vector2 cursorPos, CursorDir dir)
		{
			// Centres the arrow on BackImagePosition plus its offset; a depth of 0.01 puts it
			// above every number except the decided one at 0.
			Vector2 pos = position + cursorPos;
			pos.X -= cursorSourceRect.Width / 2;
			pos.Y -= cursorSourceRect.Height / 2;

			Rectangle rect = cursorSourceRect;
			rect.X = cursorSourceRect.Width * (int)dir;

			// ﾌｪｰﾄﾞ設定
			Color c = Color.White;
			c.A = (byte)cursorImageAlpha;

			spriteBatch.Draw(
				cursorImage,
				pos,
				rect,
				c,
				0,
				Vector2.Zero,
				1.0f,
				SpriteEffects.None,
				0.01f
			);
		}
	}
}
