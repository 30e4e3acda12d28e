/*
 * Plays short looping clips stored as sprite-sheet textures on a screen quad. Initialize loads
 * three or four sheets, counts the frames across all of them and shows the first frame. Update
 * advances one frame index shared by all clips about every tenth of a second and wraps it.
 * UpdateVideo maps that index to a sheet and a local frame, then sets the material's texture,
 * offset and scale. Each sheet holds four columns of square frames.
 */
using System.Linq;
using UnityEngine;

public class VideoMenuBoard : StaticMenuBoard {
	Texture2D video1Texture;  
	Texture2D video2Texture;
	Texture2D video3Texture;
	Texture2D video4Texture;
	
	float timeSinceLastVideoFrame;
	/// <summary>
	/// Runs from 0 to totalNumberOfFrames - 1 over the clips in order.
	/// </summary>
	int videoFrameIndex;  // index of the current frame across all of the videos
	int totalNumberOfFrames;  // number of frames from all of the videos
	
	Material videoMaterial;
	Transform videoScreenTransform;
	  
	public void Initialize(Menu parentMenu, string video1Name, string video2Name, string video3Name, string video4Name) {
		base.Initialize(parentMenu, null, null);
		
		videoScreenTransform = transform.Find("VideoScreen");
		videoMaterial = videoScreenTransform.renderer.material;
		
		boardGO = transform.Find("Panel").gameObject;
		
		// associate with the parent
		transform.parent = parentMenu.menuSliderTransform;
		
		video1Texture = Resources.Load("VideoTextures/" + video1Name) as Texture2D;
		video2Texture = Resources.Load("VideoTextures/" + video2Name) as Texture2D;
		video3Texture = Resources.Load("VideoTextures/" + video3Name) as Texture2D;
		if (video4Name != null) {
			video4Texture = Resources.Load("VideoTextures/" + video4Name) as Texture2D;
		}
		// A sheet with four square columns has 4h/w rows, so 16h/w frames; for 512 × 1024 that is
		// 16 × 1024 / 512 = 32. Integer division drops partial rows.
		totalNumberOfFrames = 16 * video1Texture.height / video1Texture.width + 
							  16 * video2Texture.height / video2Texture.width + 
							  16 * video3Texture.height / video3Texture.width +
							  ((video4Name != null) ? (16 * video4Texture.height / video4Texture.width) : (0));
		UpdateVideo();
	}
	
	void UpdateVideo() {
		Texture2D currentVideoTexture;  // which video is current
		int video1NumberOfFrames = 16 * video1Texture.height / video1Texture.width;  // how many frames the first video has
		int video2NumberOfFrames = 16 * video2Texture.height / video2Texture.width;
		int video3NumberOfFrames = 16 * video3Texture.height / video3Texture.width;
		// With 32, 16 and 24 frames, index 40 falls in 32..47, so the second sheet is used and the
		// local frame is 40 - 32 = 8.
		if (videoFrameIndex < video1NumberOfFrames) currentVideoTexture = video1Texture;
		else if (videoFrameIndex < video2NumberOfFrames + video1NumberOfFrames) currentVideoTexture = video2Texture;
		else if (videoFrameIndex < video2NumberOfFrames + video3NumberOfFrames + video1NumberOfFrames) currentVideoTexture = video3Texture;
		else currentVideoTexture = video4Texture;
		
		int columns = 4;  // there are 4 columns of video in each video texture spritesheet. This remains constant through videos in this menu
		int frameWidth = currentVideoTexture.width / columns;
		// For 512 × 1024, frameWidth is 128 and rows is 1024 / 128 = 8.
		int rows = currentVideoTexture.height / frameWidth;
		int frameIndexInCurrentVideo;
		if (videoFrameIndex < video1NumberOfFrames) frameIndexInCurrentVideo = videoFrameIndex;
		else if (videoFrameIndex < video2NumberOfFrames + video1NumberOfFrames) frameIndexInCurrentVideo = videoFrameIndex - video1NumberOfFrames;
		else if (videoFrameIndex < video2NumberOfFrames + video3NumberOfFrames + video1NumberOfFrames) frameIndexInCurrentVideo = videoFrameIndex - video1NumberOfFrames - video2NumberOfFrames;
		else frameIndexInCurrentVideo = videoFrameIndex - video1NumberOfFrames - video2NumberOfFrames - video3NumberOfFrames;
		
		// determine new Offset and new Scale
		float aspectRatio = videoScreenTransform.localScale.z / videoScreenTransform.localScale.x;
		// Local frame 8 is in column 8 % 4 = 0, so x = 0; column 1 would give 0.25.
		float x = (frameIndexInCurrentVideo % columns) * (1f / columns);
		// Rows count down from the top of the texture. For aspect 1, row 0 of 8 gives y = 1 - 1/8
		// = 0.875. For aspect 0.5 it gives 1 - 0.75/8 = 0.90625, and with the scale below the
		// sampled band is 0.90625..0.96875, centered in the frame's 0.875..1.
		float y = 1f - (1f - (1f - aspectRatio) * 0.5f /*to vertically recenter*/+ (frameIndexInCurrentVideo / columns)) * (1f / rows);
		Vector2 offset = new Vector2(x, y);
		// Height is cut by the screen's aspect so the frame is not stretched on a non-square quad.
		Vector2 scale = new Vector2(1f / columns, aspectRatio * (1f / rows));
		
		// alter the material UV
		videoMaterial.SetTexture("_MainTex", currentVideoTexture);
		videoMaterial.SetTextureOffset("_MainTex", offset);
		videoMaterial.SetTextureScale("_MainTex", scale);
	}
	
	void Update() {
		// Skips playback before Initialize or when no sheet has a full row. It also keeps the
		// modulo below from dividing by zero.
		if (totalNumberOfFrames == 0) return;
		
		timeSinceLastVideoFrame += Time.deltaTime;
		// At most one frame per Update, and the leftover time is dropped, so playback runs at
		// about ten frames per second or slower.
		if (timeSinceLastVideoFrame > 0.1f /* frame rate */) {
		    // move to next frame
			videoFrameIndex += 1;
			// Wraps past the last frame of the last clip back to the start of the first clip.
			videoFrameIndex %= totalNumberOfFrames;
			timeSinceLastVideoFrame = 0f;
			
			UpdateVideo();
		}
	}
}
