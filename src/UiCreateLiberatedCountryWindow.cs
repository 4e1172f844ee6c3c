/*
 * Reuses the name and flag window to present a queue of liberated countries one at a time. Show
 * dequeues the next country, shows the stacked background blend and fills the fields from that
 * country. Confirming writes to that country through GetCurrentCountry, and each HideWindow call
 * shows the next queued country until the queue is empty.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Rendering;
using System.Collections.Generic;

public class UiCreateLiberatedCountryWindow : UiChangeCountryNameFlagWindow {
	
	private Queue<Country> liberatedCountriesQueue;
	private Country currentLiberatedCountry;

	public override void Show()
	{
		// A missing or empty queue logs an error and returns without showing anything.
		if (liberatedCountriesQueue == null || liberatedCountriesQueue.Count == 0)
		{
			Debug.LogError ("kolejka liberatedCountriesQueue jest pusta, nie ma co wyswietlic!");
			return;
		}
		currentLiberatedCountry = liberatedCountriesQueue.Dequeue ();
		if (currentLiberatedCountry == null)
		{
			Debug.LogError("currentLiberatedCountry jest nullem!");
			return;
		}
		UnityUiRoot.Instance.BackgroundBlend.ShowStacked();
		// RestoreDefaultValues runs after base.Show so the liberated country's name and flag
		// replace anything base.Show filled in.
		base.Show();
		RestoreDefaultValues();	
	}
	
	public override void RestoreDefaultValues()
	{
		RestoreDefaultRandomizedCountryName();
		RestoreDefaultRandomizedFlag();
	}

	/// <summary>
	/// Unlike the base, this does not conform to the current player or clear isFirstStageWindow.
	/// </summary>
	protected override void OnStart()
	{
		HideWindow();
		InitializeFlagParams();
		InitializeInputField();
		UnityUiRoot.Instance.CreateLiberatedCountryWindow = this;
	}
	
	public override void HideWindow()
	{
		// Hiding chains into the next queued country, so one confirm or close per country walks
		// through the whole queue.
		base.HideWindow();

		if (liberatedCountriesQueue != null && liberatedCountriesQueue.Count > 0)
		{
			Show();
		}
		else
		{
			currentLiberatedCountry = null;
		}

	}

	public void RestoreDefaultRandomizedCountryName()
	{
		newCountryName.text = currentLiberatedCountry.interialName;
	}
	
	public void RestoreDefaultRandomizedFlag()
	{
		templateFlagRawImage.texture = currentLiberatedCountry.flagTex;
		blueTemplateColour.FlagTemplateColourIndex = 0;
		greenTemplateColour.FlagTemplateColourIndex = 1;
		redTemplateColour.FlagTemplateColourIndex = 2;
		// Colours are copied straight into the swatches after the index reset, so they match the
		// country's saved colours even when those are not in the colour list.
		blueTemplateColour.Color = currentLiberatedCountry.customFlagColor1;
		greenTemplateColour.Color = currentLiberatedCountry.customFlagColor2;
		redTemplateColour.Color = currentLiberatedCountry.customFlagColor3;
		currentFlagTemplateIndex = currentLiberatedCountry.customFlagTemplateIndex;
	}

	protected override Country GetCurrentCountry ()
	{
		return currentLiberatedCountry;
	}

	/// <summary>
	/// Stores the queue without showing anything; ShowLiberatedCountries stores it and shows the
	/// first country.
	/// </summary>
	public void SetLiberatedCountries(Queue<Country> liberatedCountries)
	{
		liberatedCountriesQueue = liberatedCountries;
	}
	
	public void ShowLiberatedCountries(Queue<Country> liberatedCountries)
	{
		liberatedCountriesQueue = liberatedCountries;
		Show ();
	}
}
