/*
 * Builds editable property sets for two kinds of pipe bend and turns a filled-in set, plus a pair
 * of streams, into a bend fitting. GetProperties seeds three shared geometric properties and then
 * adds the ones specific to the chosen bend. CreateFitting reads those same properties back by
 * their description strings, so the names used in both methods must match exactly. The integer
 * bend code is compared against BendType values. AvailableTypes returns display names in the same
 * order as those values, so a list index can be passed straight through.
 */
using System;
using System.Collections;

using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	public class BendFactory
	{
		public BendFactory()
		{
		}
		
		public enum BendType
		{
			CircularBend	= 0,
			MitreBend		= 1
		}

		/// <summary>
		/// Index 0 is the circular bend and index 1 is the mitre bend, matching the BendType
		/// values, so a selected position can be passed to GetProperties or CreateFitting
		/// unchanged.
		/// </summary>
		public static string[] AvailableTypes()
		{
			string[] types = {AHResources.Resources.FittingCircularBend,
								 AHResources.Resources.FittingMitreBend};

			return types;
		}
	
		/// <summary>
		/// A code other than 0 or 1 yields only the three common properties, with no specific ones.
		/// The defaults are a 90 degree angle, 0.3 radius and 0.1 diameter.
		/// </summary>
		public static FittingProperties GetProperties(int intBend)
		{
			FittingProperties bProps = new FittingProperties();

			FittingProperty aProp = new FittingProperty("Angle", 1, 90.0);

			FittingProperty rProp = new FittingProperty("Radius", 1, 0.3);

			FittingProperty dProp = new FittingProperty("Diameter", 1, 0.1);

			bProps.AddCommonProperty(aProp);
			bProps.AddCommonProperty(rProp);
			bProps.AddCommonProperty(dProp);

			if(intBend == (int)BendType.CircularBend)
			{
				FittingProperty roughProp = new FittingProperty(AHResources.Resources.RoughnessM, 1, 0.0);
				bProps.AddSpecificProperty(roughProp);
			}
			else if(intBend == (int)BendType.MitreBend)
			{
				FittingProperty cutProp = new FittingProperty(AHResources.Resources.NumberOfCuts, 0, 1.0);

				FittingProperty gProp = new FittingProperty(AHResources.Resources.NumberOfGuideVanes, 0, 0.0);

				bProps.AddSpecificProperty(cutProp);
				bProps.AddSpecificProperty(gProp);
			}
			return bProps;
		}

		/// <summary>
		/// Expects the inlet stream at position 0 and the outlet at position 1, and a property set
		/// produced by GetProperties for the same type. Each lookup result is dereferenced
		/// directly, so none may be missing. An unrecognised type returns null.
		/// </summary>
		public static PipeFitting CreateFitting(int thisType, FittingProperties fProps, StreamCollection fStreams)
		{
			FittingProperty aProp = fProps.GetCommonByName("Angle");
			FittingProperty radProp = fProps.GetCommonByName("Radius");
			FittingProperty dProp = fProps.GetCommonByName("Diameter");

			IFlowStream strmIn = fStreams.Item(0);
			IFlowStream strmOut = fStreams.Item(1);

			PipeFitting theFitting = null;

			if(thisType == (int)BendType.CircularBend)
			{
				theFitting = new CircularBend(dProp.Value, aProp.Value, radProp.Value, strmIn, strmOut);
				
				FittingProperty rProp = fProps.GetSpecificByName(AHResources.Resources.RoughnessM);

				(theFitting as CircularBend).Roughness = rProp.Value;	
			}
			else if(thisType == (int)BendType.MitreBend)
			{
				theFitting = new MitreBend(dProp.Value, aProp.Value, radProp.Value, strmIn, strmOut);

				FittingProperty cutProp = fProps.GetSpecificByName(AHResources.Resources.NumberOfCuts);
				// The counts are held as doubles and cast to int when applied, so a value of 2.7
				// becomes 2 cuts.
				FittingProperty gProp = fProps.GetSpecificByName(AHResources.Resources.NumberOfGuideVanes);

				(theFitting as MitreBend).NumberOfCuts = (int)cutProp.Value;
				(theFitting as MitreBend).NumberOfGuideVanes = (int)gProp.Value;
			}
			return theFitting;
		}
	}

	/// <summary>
	/// Holds a description, a type code and a numeric value. The factory identifies each property
	/// by its description alone.
	/// </summary>
	public class FittingProperty
	{
		private string mDescription = null;
		private int mType = 0;
		private double mValue = 0.0;

		public FittingProperty(string descr, int vType, double pVal)
		{
			mDescription = descr;
			mType = vType;
			mValue = pVal;
		}
		
		public string Description
		{
			get
			{
				return mDescription;
			}
			set
			{
				mDescription = value;
			}
		}

		public int PropType
		{
			get
			{
				return mType;
			}
			set
			{
				mType = value;
			}
		}

		public double Value
		{
			get
			{
				return mValue;
			}
			set
			{
				mValue = value;
			}
		}
	}

	/// <summary>
	/// Keeps common and type-specific properties in two separate lists, so a name lookup only
	/// searches the list it is asked about.
	/// </summary>
	public class FittingProperties
	{
		private ArrayList mCommonProps = null;
		private ArrayList mSpecificProps = null;

		public FittingProperties()
		{
			mCommonProps = new ArrayList();
			mSpecificProps = new ArrayList();
		}

		public void AddCommonProperty(FittingProperty addProp)
		{
			mCommonProps.Add(addProp);
		}

		public void AddSpecificProperty(FittingProperty addProp)
		{
			mSpecificProps.Add(addProp);
		}

		public int NumCommonProps()
		{
			return mCommonProps.Count;
		}

		public int NumSpecificProps()
		{
			return mSpecificProps.Count;
		}

		/// <summary>
		/// An index outside 0..Count-1 returns null rather than throwing. GetSpecificItem behaves
		/// the same way.
		/// </summary>
		public FittingProperty GetCommonItem(int index)
		{
			FittingProperty aProp = null;
			
			if(index >= 0 && index < mCommonProps.Count)
			{
				aProp = mCommonProps[index] as FittingProperty;
			}
			return aProp;
		}

		public FittingProperty GetSpecificItem(int index)
		{
			FittingProperty aProp = null;
			
			if(index >= 0 && index < mSpecificProps.Count)
			{
				aProp = mSpecificProps[index] as FittingProperty;
			}
			return aProp;
		}
		
		/// <summary>
		/// Performs a linear scan using an exact, case-sensitive string comparison, and the first
		/// match wins if names repeat. The else branch clears aProp so a non-matching last element
		/// is not returned. With no match, or an empty list, the result is null.
		/// </summary>
		public FittingProperty GetCommonByName(string name)
		{
			FittingProperty aProp = null;

			for(int i = 0; i < mCommonProps.Count; i++)
			{
				aProp = mCommonProps[i] as FittingProperty;
				
				if(aProp.Description == name)
				{
					break;
				}
				else
				{
					aProp = null;
				}
			}
			return aProp;
		}

		/// <summary>
		/// Same search as GetCommonByName, applied to the type-specific list.
		/// </summary>
		public FittingProperty GetSpecificByName(string name)
		{
			FittingProperty aProp = null;

			for(int i = 0; i < mSpecificProps.Count; i++)
			{
				aProp = mSpecificProps[i] as FittingProperty;
				
				if(aProp.Description == name)
				{
					break;
				}
				else
				{
					aProp = null;
				}
			}
			return aProp;
		}
	}
}
