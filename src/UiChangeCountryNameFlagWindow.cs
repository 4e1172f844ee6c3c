/*
 * Lets the player rename a country and build a custom flag by recolouring a template texture.
 * OnStart loads static lists of template textures and colours from the parameter provider, and the
 * nested FlagColour slots share them; each slot cycles an index through the colour list and paints
 * its swatch image. currentFlagTemplateIndex selects a template, and the value equal to
 * flagTemplateCount is a sentinel meaning the country's original flag. Button handlers change
 * indices and call FlagSetup to redraw the preview. ConfirmCountryNameFlag writes the preview
 * texture, name and colour choices to the country returned by GetCurrentCountry, which subclasses
 * override.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.Rendering;
using UnityEngine.UI;
 
 public class UiChangeCountryNameFlagWindow : UiBaseWindow 
 {
	/// <summary>
	/// OnStart clears this during the actual game stage. While set, the template range includes the
	/// original-flag sentinel and the index is taken from the country's saved choice on each Show.
	/// </summary>
	[SerializeField] private bool isFirstStageWindow;
	[Space(10)]
	[SerializeField]
	protected Text title;
	[SerializeField]
	protected Text newCountryNameLabel;
	[SerializeField]
	protected InputField newCountryName;
	private string originalCountryName;
	/// <summary>
	/// Index into flagTemplateTexturesList; a value equal to flagTemplateCount shows the original
	/// flag instead of a template.
	/// </summary>
	protected int currentFlagTemplateIndex;
	/// <summary>
	/// Static, so every instance of this window and its subclasses shares the count and lists set
	/// by the latest InitializeFlagParams call.
	/// </summary>
	protected static int flagTemplateCount = 0;
	protected static List<Texture> flagTemplateTexturesList;
	protected static List<UnityEngine.Color> flagTemplateColoursList;

	[Header("Flag Customization")] 
	private Texture originalPlayerFlagTex;
	public Texture currentTemplate;
	/// <summary>
	/// Largest RGB distance at which a template pixel still counts as one of the key colours in
	/// FlagSetup.
	/// </summary>
	public float colourTolleranceCheck;
	[SerializeField]
	protected RawImage templateFlagRawImage;
	[SerializeField]
	protected FlagColour blueTemplateColour;
	[SerializeField]
	protected FlagColour greenTemplateColour;
	[SerializeField]
	protected FlagColour redTemplateColour;
	[Space(10)]
	[SerializeField] protected string changeCountryNameKey = "CHANGE_COUNTRY_NAME";
	[SerializeField] protected string newCountryNameLabelKey = "COUNTRY_NAME_LABEL";

	/// <summary>
	/// Key colours in the templates; pixels near pure blue, green or red take the first, second or
	/// third chosen colour.
	/// </summary>
	protected static Color templateColorBlue = new Color(0, 0, 1);
	protected static Color templateColorGreen = new Color(0, 1, 0);
	protected static Color templateColorRed = new Color(1, 0, 0);

	/// <summary>
	/// Size of the generated flag; FlagSetup reads template pixels over this whole area.
	/// </summary>
	private static int flagWidth = 128;
	private static int flagHeight = 64;

	[Serializable]
	protected class FlagColour{
		public Image flagTemplateColourImage;
		private int currentFlagTemplateColourIndex;

		public int FlagTemplateColourIndex 
		{
			get {return currentFlagTemplateColourIndex;}
			set {currentFlagTemplateColourIndex = value; SetCurrentTemplateColour();}
		}
		
		public Color Color
		{
			get { return flagTemplateColourImage.color; }
			set { flagTemplateColourImage.color = value; }
		}
		
		/// <summary>
		/// Wraps past the end to 0: with 8 colours, index 7 goes to 0, and PreviousTemplateColour
		/// takes 0 back to 7.
		/// </summary>
		public void NextTemplateColour()
		{
			currentFlagTemplateColourIndex++;
			if (currentFlagTemplateColourIndex >= flagTemplateColoursList.Count)
				currentFlagTemplateColourIndex = 0;
			SetCurrentTemplateColour();
		}
		
		public void PreviousTemplateColour()
		{
			currentFlagTemplateColourIndex--;
			if (currentFlagTemplateColourIndex < 0)
				currentFlagTemplateColourIndex = flagTemplateColoursList.Count-1;
			SetCurrentTemplateColour();
		}
		
		public void RandomizeTemplateColour()
		{
			currentFlagTemplateColourIndex = UnityEngine.Random.Range(0, flagTemplateColoursList.Count);
			SetCurrentTemplateColour();
		}

		private void SetCurrentTemplateColour()
		{
			// An index at or beyond the list size leaves the swatch colour unchanged.
			if (flagTemplateColoursList != null && currentFlagTemplateColourIndex < flagTemplateColoursList.Count)
			{
				flagTemplateColourImage.color = flagTemplateColoursList[currentFlagTemplateColourIndex];
			}
		}
	}
	
	public override void Show()
	{
		base.Show();
		title.text = LanguageManager.Instance.GetValue(changeCountryNameKey);
		newCountryNameLabel.text = LanguageManager.Instance.GetValue(newCountryNameLabelKey);
		// Only the first-stage variant re-reads the current player's country each time it opens.
		if (isFirstStageWindow)
			ConformWindowToCurrentPlayer();
	}
	
	protected override void OnStart()
	{
		// In the actual game, checkForHumanPlayer widens the template range to the sentinel and
		// makes the starting index follow the country's saved custom flag.
		if (GlobalManager.Instance.gameStage == GlobalManager.GameStage.actualyGame) 
		{ 
			isFirstStageWindow = false;
			this.checkForHumanPlayer = true;
		}
		// InitializeFlagParams must run before ConformWindowToCurrentPlayer, which compares
		// against flagTemplateCount and calls FlagSetup on the loaded lists.
		HideWindow();
		InitializeInputField();
		InitializeFlagParams();
		ConformWindowToCurrentPlayer();
		UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow = this;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow = null;
	}
	
	
	public void ConformWindowToCurrentPlayer()
	{
		Country currentCountry = CurrentPlayer.Country;
		originalCountryName =  LanguageManager.Instance.GetValue(currentCountry.localzationKey);
		if (this.checkForHumanPlayer)
			newCountryName.text = currentCountry.interialName;
		
		// Saved colour indices are restored only for a custom flag whose owner is human or in the
		// first-stage window; otherwise the slots start at colours 0, 1 and 2.
		if (currentCountry.Owner != null && (currentCountry.Owner.IsHumanPlayer && currentCountry.haveCustomFlag || 
		    (isFirstStageWindow && currentCountry.haveCustomFlag)))
		{
			this.blueTemplateColour.FlagTemplateColourIndex = CurrentPlayer.Country.blueFlagTemplateColourIndex;
			this.greenTemplateColour.FlagTemplateColourIndex = CurrentPlayer.Country.greenFlagTemplateColourIndex;
			this.redTemplateColour.FlagTemplateColourIndex = CurrentPlayer.Country.redFlagTemplateColourIndex;
		}
		else 
		{
			this.blueTemplateColour.FlagTemplateColourIndex = 0;
			this.greenTemplateColour.FlagTemplateColourIndex = 1;
			this.redTemplateColour.FlagTemplateColourIndex = 2;
		}

		// Only the first-stage window resets the template index here: to the saved template, or to
		// the sentinel when the country has no custom flag.
		if (isFirstStageWindow)
		{
			if (currentCountry.haveCustomFlag)
			{
				currentFlagTemplateIndex = currentCountry.customFlagTemplateIndex;
			}
			else
			{
				currentFlagTemplateIndex = flagTemplateCount;
			}
		}

		originalPlayerFlagTex = CurrentPlayer.Country.originalFlagTex;
		newCountryName.text = CurrentPlayer.Country.interialName;
		FlagSetup();
	}
	
	protected void InitializeInputField()
	{
		newCountryName.onValueChanged.AddListener(InputNameHandler);
	}
	
	/// <summary>
	/// Strips a leading non-letter on each change. Assigning the text raises onValueChanged again,
	/// so "12Ab" loses characters one at a time until it reads "Ab", and "123" ends empty.
	/// </summary>
	protected void InputNameHandler(string currentInputFieldText)
	{
		if (currentInputFieldText.Length == 0) return;
		
		var firstLetter = currentInputFieldText[0];
		if (!char.IsLetter(firstLetter))
		{
			newCountryName.text = currentInputFieldText.Remove(0, 1);
		}
	}
	
	protected void InitializeFlagParams()
	{
		var parameterProvider = GlobalManager.Instance.ParametersProvider;
		flagTemplateCount = parameterProvider.FlagTemplatesForNewCountry.Count;
		flagTemplateTexturesList = parameterProvider.FlagTemplatesForNewCountry;
		flagTemplateColoursList = parameterProvider.ColorsForFlagTemplates;
		// Outside the human-player case the index starts at template 0. For a human player it
		// starts at the saved custom template, or at the sentinel when there is none.
		currentFlagTemplateIndex = checkForHumanPlayer ? (CurrentPlayer.Country.haveCustomFlag ? CurrentPlayer.Country.customFlagTemplateIndex : flagTemplateCount) : 0;
	}
	
	protected virtual Country GetCurrentCountry()
	{
		return CurrentPlayer.Country;
	}

	public void ConfirmCountryNameFlag()
	{
		Country currentCountry = GetCurrentCountry();
		// The second argument is true when a template is selected rather than the original flag.
		currentCountry.SetFlag((Texture2D)templateFlagRawImage.texture, !(currentFlagTemplateIndex == flagTemplateCount));
		if (!string.IsNullOrEmpty(this.newCountryName.text))
			currentCountry.ChangeCountryName(newCountryName.text);
		// Colour choices are stored only for a real template index, never for the sentinel.
		if (this.currentFlagTemplateIndex < flagTemplateCount && this.currentFlagTemplateIndex >= 0)
		{
			currentCountry.customFlagColor1 = this.blueTemplateColour.Color;
			currentCountry.customFlagColor2 = this.greenTemplateColour.Color;
			currentCountry.customFlagColor3 = this.redTemplateColour.Color;
			currentCountry.customFlagTemplateIndex = this.currentFlagTemplateIndex;
			if (currentCountry.Owner.IsHumanPlayer || isFirstStageWindow)
			{
				currentCountry.blueFlagTemplateColourIndex = this.blueTemplateColour.FlagTemplateColourIndex;
				currentCountry.greenFlagTemplateColourIndex = this.greenTemplateColour.FlagTemplateColourIndex;
				currentCountry.redFlagTemplateColourIndex = this.redTemplateColour.FlagTemplateColourIndex;
			}
		}
		HideWindow();
	}
	
	public void RandomizeFlag()
	{
		// Integer Random.Range excludes its maximum. With 5 templates, the wide range picks 0 to 4
		// and never the sentinel 5; the narrow range picks 0 to 3.
		this.currentFlagTemplateIndex = UnityEngine.Random.Range(0, flagTemplateCount - (this.checkForHumanPlayer || isFirstStageWindow ? 0 : 1));
		this.blueTemplateColour.RandomizeTemplateColour();
		this.greenTemplateColour.RandomizeTemplateColour();
		this.redTemplateColour.RandomizeTemplateColour();
		FlagSetup();
	}
	
	public void NextFlagTemplate()
	{
		currentFlagTemplateIndex = currentFlagTemplateIndex + 1;
		// With 5 templates, the wide range cycles 0 to 5, including the original flag at 5; the
		// narrow range cycles 0 to 4.
		if (currentFlagTemplateIndex > (flagTemplateCount - (this.checkForHumanPlayer || isFirstStageWindow ? 0 : 1)))
		{
			currentFlagTemplateIndex = 0;
		}
		FlagSetup();
	}

	public void PreviousFlagTemplate()
	{
		currentFlagTemplateIndex = currentFlagTemplateIndex - 1;
		if (currentFlagTemplateIndex < 0)
		{
			currentFlagTemplateIndex = flagTemplateCount - (this.checkForHumanPlayer || isFirstStageWindow ? 0 : 1);
		}
		
		FlagSetup();
	}

	public void NextFlagTemplateColour(Image flagTemplateColourImage)
	{
		IdentifyFlagColourObject(flagTemplateColourImage).NextTemplateColour();
		// Changing a colour while the original flag is shown switches to template 0 so the change
		// becomes visible.
		if (currentFlagTemplateIndex == flagTemplateCount)
		{
			currentFlagTemplateIndex = 0;
		}
		FlagSetup();
	}

	public void PreviousFlagTemplateColour(Image flagTemplateColourImage)
	{
		IdentifyFlagColourObject(flagTemplateColourImage).PreviousTemplateColour();
		if (currentFlagTemplateIndex == flagTemplateCount)
		{
			currentFlagTemplateIndex = 0;
		}
		
		FlagSetup();
	}
    
    public virtual void RestoreDefaultValues()
	{
		newCountryName.text = originalCountryName;
		// Returns to the original flag through the sentinel; the colour slots keep their current
		// values.
		currentFlagTemplateIndex = flagTemplateCount;
		FlagSetup();		
	}

	public void FlagSetup()
	{

		// The sentinel shows the original flag texture unchanged and skips pixel work.
		if (currentFlagTemplateIndex == flagTemplateCount)
		{
			templateFlagRawImage.texture = originalPlayerFlagTex;
			return;
		}

		ParameterProvider parametersProvider = GlobalManager.Instance.ParametersProvider;
		
		Color firstTemplateColour = blueTemplateColour.Color;
		Color secondTemplateColour = greenTemplateColour.Color;
		Color thirdTemplateColour = redTemplateColour.Color;
		
		// The template must be a Texture2D whose pixels can be read, since GetPixel is called on
		// it below.
		Texture2D  templateToFlag = (Texture2D)(flagTemplateTexturesList[currentFlagTemplateIndex]);
		currentTemplate = templateToFlag;
		// A new texture is allocated on every call that reaches this point.
		Texture2D  templateFlagSetup = new Texture2D(flagWidth, flagHeight);
		
		// Each pixel takes the chosen colour of the first key, in blue, green, red order, within
		// tolerance; pixels matching none get the first colour.
		for ( int i = 0 ; i < flagWidth ; i++)
		{
			for (int j = 0 ; j < flagHeight ; j++)
			{
				Color pixelToCheckColor = templateToFlag.GetPixel(i, j);
				if (GetAreColoursEqual(pixelToCheckColor, templateColorBlue, colourTolleranceCheck))
					templateFlagSetup.SetPixel(i,j, firstTemplateColour);
				else if (GetAreColoursEqual(pixelToCheckColor, templateColorGreen, colourTolleranceCheck))
					templateFlagSetup.SetPixel(i,j, secondTemplateColour);
				else if (GetAreColoursEqual(pixelToCheckColor, templateColorRed, colourTolleranceCheck))
					templateFlagSetup.SetPixel(i,j, thirdTemplateColour);
				else
					templateFlagSetup.SetPixel(i,j, firstTemplateColour);
			}
		}
		// Apply uploads the set pixels before Compress(true) converts the texture with high
		// quality.
		templateFlagSetup.Apply();
		templateFlagSetup.Compress(true);
		templateFlagRawImage.texture = templateFlagSetup;
	}
	
	/// <summary>
	/// Compares RGB only, ignoring alpha, by Euclidean distance: (0.9, 0.1, 0) against red (1, 0,
	/// 0) is about 0.14, a match when the tolerance is 0.2.
	/// </summary>
	private static bool GetAreColoursEqual(Color firstColour, Color secondColour, float tollerance)
	{
		bool temp = false;
		Vector3 firstColourVec4 = new Vector3(firstColour.r, firstColour.g, firstColour.b);
		Vector3 secondColourVec4 = new Vector3(secondColour.r, secondColour.g, secondColour.b);
		float specialDistanceColours = Vector3.Distance(firstColourVec4, secondColourVec4);
		temp = specialDistanceColours <= tollerance;
		return temp;
	}
	
	/// <summary>
	/// Maps a swatch image sent by a UI event to its slot; an unknown image is logged and handled
	/// as the blue slot.
	/// </summary>
	private FlagColour IdentifyFlagColourObject(Image flagTemplateColourImage)
	{
		if (flagTemplateColourImage == blueTemplateColour.flagTemplateColourImage)
		{
			return blueTemplateColour;
		}
		else if (flagTemplateColourImage == greenTemplateColour.flagTemplateColourImage)
		{
			return greenTemplateColour;
		}
		else if(flagTemplateColourImage == redTemplateColour.flagTemplateColourImage)
		{
			return redTemplateColour;
		}
		Debug.Log ("Nie rozpoznano obiektu!");
		return blueTemplateColour;
	}
 }
