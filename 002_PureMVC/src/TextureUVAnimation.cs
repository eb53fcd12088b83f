/*
 * Plays a sprite-sheet animation on a MeshRenderer's shared material by stepping the main
 * texture's scale and offset across a grid of mTilingsX by mTilingsY frames. Awake hides the
 * renderer and shows frame 0. The Start coroutine waits mStartTime, shows the renderer, swaps in
 * mTex, and then advances one frame every changeInterval. It runs forever when LoopTimes is
 * negative, or otherwise for LoopTimes full passes, optionally destroying the object afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(MeshRenderer))]
public class TextureUVAnimation : MonoBehaviour
{
	public Texture2D mTex;
	public bool isDestroyMyself;
	
	public int LoopTimes;//-1表示无限循环
	int mCurLoopTimes;
	
	public int mTilingsX;
	public int mTilingsY;	
	public float changeInterval;
	public float mStartTime;
	
	private int mMaxIndex;
	private int mCurIndex;
	
	private int mOffsetX;
	private int mOffsetY;
	
	
	Texture2D sourceMainTex;
	Material mMat;
	
	MeshRenderer mRender;
	void Awake ()
	{

		mRender = GetComponent<MeshRenderer> ();
		mMat = mRender.sharedMaterial;
		
		if (mMat == null) {
			Debug.LogError ("mMat == null  fuckin fatal error !!!");
			enabled=false;
		} else {
			SetTilingTex (0);
		}
		
		
		mRender.enabled=false;
		
	}


	IEnumerator Start ()
	{
		yield return new WaitForSeconds (mStartTime);
		
		mRender.enabled=true;

		mMaxIndex=mTilingsX*mTilingsY-1;//index从0开始

		mMat.mainTexture = mTex;

		if(LoopTimes<0){

			while (true) {
				yield return new WaitForSeconds (changeInterval);

				SetTilingTex (mCurIndex);
				mCurIndex++;
				if (mCurIndex > mMaxIndex) {
					mCurIndex = 0;
				}
			}

		}
		
		while (mCurLoopTimes < LoopTimes) {
			yield return new WaitForSeconds (changeInterval);

			SetTilingTex (mCurIndex);
			mCurIndex++;
			if (mCurIndex > mMaxIndex) {
				mCurIndex = 0;
				mCurLoopTimes++;

				if (mCurLoopTimes >= LoopTimes && isDestroyMyself) {
					Destroy (gameObject);
				}
			}
		}
	}
	
	// index的起始是0，而不是1
	void SetTilingTex (int index)
	{
		float tilingX=1f / mTilingsX;
		float tilingY=1f / mTilingsY;
				
		int indexX=index % mTilingsX;//列号
		
		int indexY=index / mTilingsX;//行号	
		


		mMat.SetTextureScale ("_MainTex", new Vector2 (tilingX, tilingY));			
		// Rows count from the top of the sheet, but UV offsets count from the bottom, hence the
		// flip. With a 4x2 grid, index 5 gives column 1 and row 1, so the offset is (0.25, 0).
		mMat.SetTextureOffset ("_MainTex", new Vector2 (tilingX*indexX, (mTilingsY-1-indexY)*tilingY));	
	}

	void OnDestroy ()
	{
		if (mMat != null) {
			
			if(mMat.name.Contains("(Instance)")){

				Destroy(mMat);

			}
			
		}
	}
}
