/*
 * Draws a string as a mesh of textured quads, one per character, with each quad's UVs cut from a
 * font atlas described by charBounds. The atlas metrics (MAX_INDEX, LINE_BREAK_AT_PIXEL,
 * NUMBER_OR_ROWS, FONT_HEIGHT_IN_PIXEL, charBounds) are filled outside this class, and
 * NUMBER_OR_ROWS must be set before InitBase divides by it. Each SetText variant first stores the
 * text and may compute wrap points with CalculateLineBreaks. It then grows the shared vertex, uv
 * and triangle arrays through AllocateMeshMemory when needed, and BuildMesh lays out the quads. In
 * char-by-char mode BuildMesh leaves all UVs at zero, and Update reveals one character per
 * speedCharByChar seconds, or all remaining ones after FlushCharByCharText.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ScreenFontBaseClass : MonoBehaviour
{
    /// <summary>
    /// Column indices into charBounds: column 0 holds a character's pixel offset in the atlas and
    /// column 1 its pixel width.
    /// </summary>
    protected const int OFFSET_INDEX = 0;
	protected const int LENGTH_INDEX = 1;

	public string text = string.Empty;

	public float scale = 1.0f;
	protected float globalScale = 1f;
	public float kerning = 0;

	public float speedCharByChar = 0.02f;

	public int renderQueue = 0;
	
	public Material[] colorMaterial;
	protected int colorIndex;
	protected int color;
	
	/// <summary>
	/// Highest valid row of charBounds; rows are addressed by character code minus 32, and codes
	/// above this give offset and width 0.
	/// </summary>
	protected int MAX_INDEX;
	/// <summary>
	/// Pixel width of one atlas row; an offset past it continues on the next row, so offset / this
	/// is the row and offset % this the x within it.
	/// </summary>
	protected int LINE_BREAK_AT_PIXEL;
	protected int NUMBER_OR_ROWS;
	
	/// <summary>
	/// Glyph height in atlas pixels, scaled by gameScaleY, scale and globalScale to get a
	/// world-space line height.
	/// </summary>
	protected float FONT_HEIGHT_IN_PIXEL;
	
	protected int[,] charBounds;
	
	protected float uvHeightChar;
	protected float textWidthInWorldSpace;
	protected float lineSpace;
	
	protected MeshFilter mf;
	protected Mesh mesh;
	protected Vector3[] vertices;
	protected int[] triangles;
	protected Vector3[] normals;
	protected Vector2[] uv;
	
	protected Camera theCamera;
	protected float screenHeightHalf;
	protected float screenWidthHalf;
	
	protected float screenX;
	protected float screenY;
	
	protected static Vector3 BACK_VECTOR_3D = new Vector3(0, 0, -1);
	
	/// <summary>
	/// While true, BuildMesh writes blank UVs and Update fills them in one character at a time;
	/// IsBusy reports this flag.
	/// </summary>
	protected bool flagCharByCharDisplay = false;
	protected int charByCharCounter = 0;
	protected float charByCharTimer = 0;
	
	protected bool flagFlushRemainingChars = false;
	
	protected SystemRegistry mReg;
	
	public bool orthoViewFont = true;
	
	protected int currNumberOfQuads;
	
	/// <summary>
	/// One-based positions in text of the character that starts each new line; BuildMesh compares
	/// them against vertexCount + 1.
	/// </summary>
	protected List<int> lineBreaks = new List<int>();
	
	protected float gameScaleX = 1f;
	protected float gameScaleY = 1f;
	
	protected void InitBase(SystemRegistry reg, Camera usedCamera)
	{
		mReg = reg;
		
		mesh = new Mesh();
		mesh.Clear();
		
		theCamera = usedCamera;
		screenHeightHalf = theCamera.orthographicSize;
		// Half the visible width in world units, taken from the aspect ratio; for example
		// 1920x1080 with orthographicSize 5 gives about 8.89.
		screenWidthHalf = (float)Screen.width / (float)Screen.height * screenHeightHalf;
		
		if( orthoViewFont )
		{
			gameScaleX = mReg.scaleX;
			gameScaleY = mReg.scaleY;
		}
		
		mf = GetComponent< MeshFilter >();
		
		// Each atlas row covers an equal share of the texture height, so 4 rows give 0.25.
		uvHeightChar = 1f / NUMBER_OR_ROWS;
	}

	private void Start()
	{
		// Zero means keep the material's own queue; the change goes to the shared material, so
		// every renderer using it is affected.
		if( renderQueue != 0 )
		{
			MeshRenderer mr = GetComponent< MeshRenderer >();
		
			mr.renderer.sharedMaterial.renderQueue = renderQueue;
		}
	}

	private void Update()
	{
		if( flagCharByCharDisplay )
		{
			charByCharTimer += Time.deltaTime;
			// A character is revealed only once the accumulated frame time reaches
			// speedCharByChar.
			if( charByCharTimer >= speedCharByChar )
			{
				AddNextCharUVMap( charByCharCounter, text[charByCharCounter] );
				++charByCharCounter;
				charByCharTimer = 0;
				// The mesh keeps its own copy of the UVs, so the changed array has to be assigned
				// again before the new character shows.
				mesh.uv = uv;
				
				if( charByCharCounter == text.Length )
				{
					SwitchOffCharByCharDisplay();
				}
				else if( text[charByCharCounter] == ' ' )
				{
					// A space is shown without delay: the full timer makes the next Update reveal
					// it at once.
					charByCharTimer = speedCharByChar;	
				}
			}
			
			if( flagFlushRemainingChars )
			{
				// A flush reveals every character not yet shown in this one frame, then leaves
				// char-by-char mode.
				while( charByCharCounter < text.Length )
				{
					AddNextCharUVMap( charByCharCounter, text[charByCharCounter] );
					++charByCharCounter;
				}
				mesh.uv = uv;
				
				SwitchOffCharByCharDisplay();
			}
		}
	}
	
	public void SwitchOffCharByCharDisplay()
	{
		flagCharByCharDisplay = false;
		flagFlushRemainingChars = false;
		charByCharTimer = 0;
		charByCharCounter = 0;
	}

	public void SetPosition( float x, float y, float z )
	{
		screenX = x;
		screenY = y;
	
		// Maps screen fractions to world space around the camera centre: (0, 0) is the top-left
		// corner and (0.5, 0.5) the centre, since y grows downward.
		transform.position = new Vector3( -screenWidthHalf + ( x * 2f * screenWidthHalf ), screenHeightHalf - ( y * 2f * screenHeightHalf ), z );
	}

	/// <summary>
	/// Same as SetPosition( x, y, z ), keeping the current z.
	/// </summary>
	public void SetPosition( float x, float y )
	{
		SetPosition( x, y, transform.position.z );
	}

	public void SetText( string newText )
	{
		// An empty or null string becomes one space, so the mesh still gets one quad.
		if( string.IsNullOrEmpty( newText ) )
		{
			newText = " ";
		}
	
		text = newText;
		
		// lineBreaks is not recomputed in this variant, so breaks from an earlier wrapping call
		// still apply to the new text.
		SwitchOffCharByCharDisplay();
		
		// The arrays only grow; a shorter text reuses them, and BuildMesh zeroes the UVs of the
		// quads it leaves unused.
		if( text.Length > currNumberOfQuads )
		{
			AllocateMeshMemory( text.Length );
		}
	
		BuildMesh( text, 0f );
	}

	public void SetText( string newText, float maxTextWidth, float spaceBetweenLines )
	{
		if( string.IsNullOrEmpty( newText ) )
		{
			newText = " ";
		}
		
		text = newText;
		lineSpace = spaceBetweenLines;
		
		SwitchOffCharByCharDisplay();
		
		// Width and line spacing are given as screen fractions and become world units by
		// multiplying by the full screen width or height.
		CalculateLineBreaks( maxTextWidth * screenWidthHalf * 2f );
		
		if( text.Length > currNumberOfQuads )
		{
			AllocateMeshMemory( text.Length );
		}
	
		BuildMesh( text, spaceBetweenLines * screenHeightHalf * 2f );
	}
	
	public void SetTextForCharByCharDisplay( string newText, float maxTextWidth, float spaceBetweenLines )
	{
		if( newText.Equals( string.Empty ) )
		{
			newText = " ";
		}
		
		// The flag must be on before BuildMesh so that the glyphs start out blank.
		flagCharByCharDisplay = true;
		
		// A full timer makes the first character appear on the very next Update.
		charByCharTimer = speedCharByChar;
		charByCharCounter = 0;
		
		flagFlushRemainingChars = false;
		
		text = newText;
		lineSpace = spaceBetweenLines;

		CalculateLineBreaks( maxTextWidth * screenWidthHalf * 2f );
		
		if( text.Length > currNumberOfQuads )
		{
			AllocateMeshMemory( text.Length );
		}
	
		BuildMesh( text, spaceBetweenLines * screenHeightHalf * 2f );
	}

	public void SetText( string newText, byte newColor )
	{
		// Read by GetYLowerBoundary as a row offset into the atlas, so it must be set before
		// SetText rebuilds the UVs.
		color = newColor;
	
		SetText( newText );
	}
	
	public void FlushCharByCharText()
	{
		flagFlushRemainingChars = true;
	}

	public void SetColorMaterial( int index )
	{
		if( colorIndex == index )
		{
			return;
		}
	
		// The material is swapped only for an index in range, but colorIndex is recorded in either
		// case, so a later call with the same index returns early.
		if( index < colorMaterial.Length )
		{
			// The render queue is carried over from the old material to the new one.
			int renderQueue = mf.renderer.sharedMaterial.renderQueue;
	
			mf.renderer.sharedMaterial = colorMaterial[index];
			
			mf.renderer.sharedMaterial.renderQueue = renderQueue;
		}
		
		colorIndex = index;
	}
	
	public float GetX()
	{
		return screenX;
	}
	
	public float GetY()
	{
		return screenY;
	}
	
	public float GetCenterX()
	{
		// Returns the left x that centres the text at 0.5; a width of 0.2 gives 0.4. The variants
		// below centre at 0.3, 0.7 and 0.46.
		return 0.5f - GetWidthInScreenSpace() / 2f;
	}
	
	public float GetLeftCenterX()
	{
		return 0.3f - GetWidthInScreenSpace() / 2f;
	}
	
	public float GetRightCenterX()
	{
		return 0.7f - GetWidthInScreenSpace() / 2f;
	}
	
	public float GetCenterXBattelfield()
	{
		return 0.46f - GetWidthInScreenSpace() / 2f;
	}
	
	public float GetCenterY()
	{
		return 0.5f - GetHeightInScreenSpace() / 2f;
	}
	
	public float GetWidthInScreenSpace()
	{
		return textWidthInWorldSpace / (2f * screenWidthHalf);
	}
	
	public float GetHeightInScreenSpace()
	{
		return GetTextHeightInWorldSpace() / (2f * screenHeightHalf);
	}
	
	public float GetTextWidthInWorldSpace()
	{
		return textWidthInWorldSpace;
	}
	
	public float GetTextHeightInWorldSpace()
	{
		// Height of all lines plus the gaps between them: lineBreaks.Count + 1 lines and
		// lineBreaks.Count gaps of lineSpace screen height each.
		return FONT_HEIGHT_IN_PIXEL * gameScaleY * scale * globalScale * ( lineBreaks.Count + 1 ) + lineSpace * screenHeightHalf * 2f * lineBreaks.Count;
	}

	protected void AllocateMeshMemory( int numberOfQuads )
	{
		// A new Mesh replaces the field, so BuildMesh draws into an empty mesh sized for the new
		// arrays.
		mesh = new Mesh();
		
		currNumberOfQuads = numberOfQuads;
	
		vertices = new Vector3[4 * numberOfQuads];
		triangles = new int[6 * numberOfQuads];
		normals = new Vector3[4 * numberOfQuads];
		uv = new Vector2[4 * numberOfQuads];
		
		for( int i = 0; i < numberOfQuads; ++i )
		{
			vertices[i * 4] = new Vector3( 0, 0, 0 );
			vertices[i * 4 + 1] = new Vector3( 0, 0, 0 );
			vertices[i * 4 + 2] = new Vector3( 0, 0, 0 );
			vertices[i * 4 + 3] = new Vector3( 0, 0, 0 );
			
			uv[i * 4] = new Vector2( 0, 0 );
			uv[i * 4 + 1] = new Vector2( 0, 0 );
			uv[i * 4 + 2] = new Vector2( 0, 0 );
			uv[i * 4 + 3] = new Vector2( 0, 0 );
			
			// Each quad's vertices are bottom-left, bottom-right, top-left and top-right (as
			// BuildMesh places them), split into triangles 0-2-1 and 2-3-1.
			triangles[i * 6] = i * 4;
			triangles[i * 6 + 1] = i * 4 + 2;
			triangles[i * 6 + 2] = i * 4 + 1;
				
			triangles[i * 6 + 3] = i * 4 + 2;
			triangles[i * 6 + 4] = i * 4 + 3;
			triangles[i * 6 + 5] = i * 4 + 1;
			
			normals[i * 4] = BACK_VECTOR_3D;
			normals[i * 4 + 1] = BACK_VECTOR_3D;
			normals[i * 4 + 2] = BACK_VECTOR_3D;
			normals[i * 4 + 3] = BACK_VECTOR_3D;
		}
	}
	
	/// <summary>
	/// Greedy word wrap. wordLength sums the current word and wordLengthTillNow the finished words
	/// on the line, and a break goes after the last space once the line width reaches maxTextWidth.
	/// For "ab cd", if the width is reached at 'd', the last space gives
	/// lastPossibleBreakForNextLine 3 and break 4, so 'c' starts the new line.
	/// </summary>
	protected void CalculateLineBreaks( float maxTextWidth )
	{
		lineBreaks = new List<int>();
	
		int length = text.Length;
		float wordLength = 0f;
		float wordLengthTillNow = 0f;
		
		int lastPossibleBreakForNextLine = 0;
	
		for( int i = 0; i < length; ++i )
		{
			float f = GetCharWidth( text[i] ) * gameScaleX * scale * globalScale;

			wordLength += f + kerning * gameScaleX * scale * globalScale;
			
			if( wordLengthTillNow + wordLength >= maxTextWidth )
			{
				lineBreaks.Add( lastPossibleBreakForNextLine + 1 );
				// Only the line total is reset; the unfinished word carries over and counts toward
				// the new line.
				wordLengthTillNow = 0f;
			}
			
			if( text[i] == ' ' )
			{
				lastPossibleBreakForNextLine = i + 1;
				wordLengthTillNow += wordLength;
				wordLength = 0f;
			}
			
			if( text[i] == '^' )
			{
				// A '^' forces a break at its own one-based position, so the caret starts the new
				// line as an invisible quad.
				lineBreaks.Add( i + 1 );
				wordLength = 0f;
				wordLengthTillNow = 0f;
			}
		}
	}
	
	protected void BuildMesh( string newText, float spaceBetweenLines )
	{
		if( newText.Length == 0 )
		{
			return;
		}
		
		mesh.Clear( false );
		
		int vertexCount = 0;
		// Vertical cursor in world units; it drops by one line height plus spacing at each break.
		float charCounter = 0;
		float lineLength = 0;
		
		int lineBreaksCounter = 0;
		int numberOfLines = lineBreaks.Count;
		
		textWidthInWorldSpace = 0;
		
		foreach( char c in newText )
		{
			float charWidth = GetCharWidth( c ) * gameScaleX * scale * globalScale;
			float charHeight = FONT_HEIGHT_IN_PIXEL * gameScaleY * scale * globalScale;
			
			// vertexCount counts quads including '^' ones, so it equals the character's index in
			// newText, matching the one-based lineBreaks values.
			if( lineBreaksCounter < numberOfLines && vertexCount + 1 == lineBreaks[lineBreaksCounter] )
			{
				// Widest line so far, compared only when a line ends at a break.
				if( textWidthInWorldSpace < lineLength )
				{
					textWidthInWorldSpace = lineLength;
				}
				
				lineLength = 0;
				charCounter -= charHeight + spaceBetweenLines;
				++lineBreaksCounter;
			}
			
			if( c == '^' )
			{
				// A caret gets zero UVs and keeps its old vertex positions, so it draws nothing
				// and does not advance lineLength.
				uv[vertexCount * 4] = new Vector2( 0, 0 );
				uv[vertexCount * 4 + 1] = new Vector2( 0, 0 );
				uv[vertexCount * 4 + 2] = new Vector2( 0, 0 );
				uv[vertexCount * 4 + 3] = new Vector2( 0, 0 );
				
				++vertexCount;
			}
			else
			{
				if( orthoViewFont )
				{
					// Orthographic layout hangs each glyph below the cursor, so lines stack
					// downward from the transform.
					vertices[vertexCount * 4].Set( lineLength, charCounter - charHeight, 0 );
					vertices[vertexCount * 4 + 1].Set( lineLength + charWidth, charCounter - charHeight, 0 );
					vertices[vertexCount * 4 + 2].Set( lineLength, charCounter, 0 );
					vertices[vertexCount * 4 + 3].Set( lineLength + charWidth, charCounter, 0 );
				}
				else
				{
					// The other layout keeps every glyph between y 0 and charHeight and ignores
					// the vertical line cursor.
					vertices[vertexCount * 4].Set( lineLength, 0, 0 );
					vertices[vertexCount * 4 + 1].Set( lineLength + charWidth, 0, 0 );
					vertices[vertexCount * 4 + 2].Set( lineLength, charHeight, 0 );
					vertices[vertexCount * 4 + 3].Set( lineLength + charWidth, charHeight, 0 );
				}
				
				if( flagCharByCharDisplay )
				{
					uv[vertexCount * 4] = new Vector2( 0, 0 );
					uv[vertexCount * 4 + 1] = new Vector2( 0, 0 );
					uv[vertexCount * 4 + 2] = new Vector2( 0, 0 );
					uv[vertexCount * 4 + 3] = new Vector2( 0, 0 );
				}
				else
				{
					AddNextCharUVMap( vertexCount, c );
				}
				
				++vertexCount;
				
				lineLength += charWidth + kerning * gameScaleX;
			}
		}
		
		// With no breaks the width is just the single line's length; after a break, the last line
		// is not compared.
		if( textWidthInWorldSpace == 0)
		{
			textWidthInWorldSpace = lineLength;
		}
		
		int totalQuads = vertices.Length / 4;
		// Quads left over from an earlier, longer text get zero UVs so they stop drawing.
		for( int i = vertexCount; i < totalQuads; ++i )
		{
			uv[vertexCount * 4].Set( 0, 0 );
			uv[vertexCount * 4 + 1].Set( 0, 0 );
			uv[vertexCount * 4 + 2].Set( 0, 0 );
			uv[vertexCount * 4 + 3].Set( 0, 0 );
			
			++vertexCount;
		}

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.normals = normals;
		mesh.uv = uv;

		mf.mesh = mesh;
	}

	protected void AddNextCharUVMap( int counter, char c )
	{
		float llimit = GetYLowerBoundary( c );
		float xlimit = GetXLeftBoundary( c );

		float uvWidthChar = GetUvWidthChar( c );
		
		// The '^' case blanks the quad, which keeps a forced line break invisible during
		// char-by-char reveal.
		if( c == '^' )
		{
			uv[counter * 4].Set( 0, 0 );
			uv[counter * 4 + 1].Set( 0, 0 );
			uv[counter * 4 + 2].Set( 0, 0 );
			uv[counter * 4 + 3].Set( 0, 0 );
		}
		else
		{
			// The UV rectangle spans uvWidthChar across and one atlas row high, starting at the
			// glyph's lower-left corner.
			uv[counter * 4].Set( xlimit, llimit);
			uv[counter * 4 + 1].Set( xlimit + uvWidthChar, llimit);
			uv[counter * 4 + 2].Set( xlimit, llimit + uvHeightChar);
			uv[counter * 4 + 3].Set( xlimit + uvWidthChar, llimit + uvHeightChar);
		}
	}
	
	protected float GetYLowerBoundary( char c )
	{
		// Row counted from the top of the atlas: the wrapped offset gives the row, and color
		// shifts it further down.
		int index = ( GetCharOffsetWithoutLineBreak( c ) / LINE_BREAK_AT_PIXEL ) + color;
		
		// UV v runs upward, so the row is flipped; with 4 rows, row 0 starts at v 0.75.
		return uvHeightChar * (NUMBER_OR_ROWS - 1 - index);
	}
	
	protected float GetXLeftBoundary( char c )
	{
		return (float)GetCharOffset( c ) / LINE_BREAK_AT_PIXEL;
	}
	
	protected float GetUvWidthChar( char c )
	{
		return (float)GetCharWidth( c ) / LINE_BREAK_AT_PIXEL;
	}
	
	protected int GetCharOffset( char c )
	{
		// Codes past the table give 0, which makes a zero-width, blank-UV quad.
		if( c - 32 > MAX_INDEX )
		{
			return 0;
		}
	
		return charBounds[c - 32, OFFSET_INDEX] % LINE_BREAK_AT_PIXEL;
	}
	
	protected int GetCharOffsetWithoutLineBreak( char c )
	{
		if( c - 32 > MAX_INDEX )
		{
			return 0;
		}
	
		return charBounds[c - 32, OFFSET_INDEX];
	}
	
	protected int GetCharWidth( char c )
	{
		if( c - 32 > MAX_INDEX )
		{
			return 0;
		}
	
		return charBounds[c - 32, LENGTH_INDEX];
	}
	
	public bool IsBusy()
	{
		return flagCharByCharDisplay;
	}
	
	public void SetActive( bool flag )
	{
		gameObject.SetActive( flag );
	}
	
	public void SetInvisible( bool flag )
	{
		MeshRenderer mr = GetComponent< MeshRenderer >();
	
		if( flag )
		{
			mr.renderer.enabled = false;
		}
		else
		{
			mr.renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// The mesh is destroyed on its own as well as together with the GameObject.
	/// </summary>
	public void Destroy()
	{
		Object.Destroy( mesh );
		Object.Destroy( gameObject );
	}
}
