/*
 * Static helpers for small integer math, keeping the scene roots across scene loads, date cutoffs,
 * PlayerPrefs saving, memory release and angle conversion. It also has instance methods that
 * reorder the characters of a string, each with a matching reverse.
 */
using UnityEngine;
using System;

namespace TorroRo
{
	public class LWUtilities
	{
		//exe 상태 
		private	static int t1 = 2014;
		private	static int t2 = 11;
		private	static int t3 = 18;
		
		static public int add( int x , int y ){
			return x + y;
		}
		
		static public int max(int x , int y )
		{
			return ( x > y ) ? x : y;
		}
		
		static public int min(int x , int y )
		{
			return ( x < y ) ? x : y;	
		}
		
		//keep 'Root' and 'UI Root' alive across scene loads
		public static void gamemanagerInit(  )
		{
			GameObject.DontDestroyOnLoad(GameObject.Find("Root"));
			GameObject.DontDestroyOnLoad(GameObject.Find("UI Root"));
		}
		
		//execute limit
		public static void i_Out(int eary , int onthm , int ayd )
		{
			// Days > 0 means quitting only starts the day after the given date. An invalid year,
			// month or day makes DateTime throw.
			System.DateTime outtime = new System.DateTime(eary , onthm , ayd );
			if( (System.DateTime.Today - outtime).Days > 0 )
			{
				Application.Quit();
				Debug.Log( (System.DateTime.Today - outtime).Days );
			}
		}
		
		public static bool itemTimeLimit( )
		{
			// t1, t2 and t3 are the year, month and day of the cutoff. This returns true up to and
			// including that day, and false after it.
			System.DateTime outtime = new System.DateTime(t1 , t2 , t3 );
			if( (System.DateTime.Today - outtime).Days > 0 )
				return false;
			else
				return true;
		}
		
		//save to reg-setting( int )
		public static void save( string key,int v  )
		{
			PlayerPrefs.SetInt(key,v);
		}
		
		//save to reg-setting( float )
		public static void save( string key,float v  )
		{
			PlayerPrefs.SetFloat(key,v);
		}
		
		//save to reg-setting( string )
		public static void save( string key,string v  )
		{
			PlayerPrefs.SetString(key,v);
		}
		
		
		/*
		 * application memory clear function.
		 */
	     public static void memory_clear ()
		//memory garbase collect & AssetsCache clear
	    {
			// Runs garbage collection first, then asks the engine to unload assets nothing uses.
			GC.Collect ();
			Resources.UnloadUnusedAssets ();
	    }
		
		/// <summary>
		/// Gives the angle from the +x axis in degrees, from 0 up to 360. Example: (0,-1,0) gives
		/// an arccos of 90, and since y &lt; 0 the result is 360-90 = 270.
		/// </summary>
		public static float vector3ToDeg( Vector3 temp_v3 )
		{
			Vector3 v3 = Vector3.right;
			
			Vector3 temp = temp_v3;
			temp.Normalize();
			
	        float angle = Mathf.Acos(Vector3.Dot(v3, temp));
	        float deg = angle * Mathf.Rad2Deg;
	                
			if( temp_v3.y >= 0 )
		        return deg;
	        else
		        return 360 - deg;
		}
		
		/// <summary>
		/// Same range using Atan2: (0,-1) gives -90, which becomes 270; (-1,0) has y ≥ 0 and gives
		/// 180.
		/// </summary>
		public static float vector3ToDeg( float x , float y )
		{
			float s = Mathf.Atan2(y,x);
			if( y >= 0 )
				return (s * 180 / Mathf.PI);
			else
				return 360f + (s * 180 / Mathf.PI);
		}
		
		//비밀번호 변환 식
		public string to_StringPassword_even2( string s )
		{
			// Swaps the two characters of every even-numbered pair and keeps odd-numbered pairs as
			// they are: "abcd" becomes "bacd". A trailing odd character is not copied. Applying it
			// twice gives back the input, which is why the Parser calls the same method.
			int s_length = s.Length;
			System.Text.StringBuilder s_pw_b = new System.Text.StringBuilder();
			for(int i = 0 ; i < s_length / 2 ; i++ )
			{
				if( i % 2 == 0 ){
					s_pw_b.Append(s[ i*2 + 1 ]);	
					s_pw_b.Append(s[ i*2 ]);			
				}else{
					s_pw_b.Append(s[ i*2  ]);	
					s_pw_b.Append(s[ i*2 + 1]);	
				}
			}
			
			return s_pw_b.ToString();
		}
		//비밀번호 변환 식
		public string to_StringPassword_even2_Parser( string s )
		{
			return to_StringPassword_even2(s);
		}
		//비밀번호 변환 식
		public string to_StringPassword_odd3( string s )
		{
			// Reorders every odd-numbered group of three from abc to cab and keeps even-numbered
			// groups: "abcdef" becomes "abcfde". Leftover characters are dropped.
			int s_length = s.Length;
			System.Text.StringBuilder s_pw_b = new System.Text.StringBuilder();
			for(int i = 0 ; i < s_length / 3 ; i++ )
			{
				if( i % 2 == 1 ){
					s_pw_b.Append(s[ i*3 + 2 ]);	
					s_pw_b.Append(s[ i*3 ]);
					s_pw_b.Append(s[ i*3 + 1 ]);
				}else{
					s_pw_b.Append(s[ i*3  ]);
					s_pw_b.Append(s[ i*3 + 1 ]);	
					s_pw_b.Append(s[ i*3 + 2]);	
				}
			}
			
			return s_pw_b.ToString();
		}
		//비밀번호 변환 식
		public string to_StringPassword_odd3_Parser( string s )
		{
			// Reverses odd3: in odd-numbered groups, "fde" is read back as "def", so "abcfde"
			// returns "abcdef".
			int s_length = s.Length;
			System.Text.StringBuilder s_pw_b = new System.Text.StringBuilder();
			for(int i = 0 ; i < s_length / 3 ; i++ )
			{
				if( i % 2 == 1 ){
					s_pw_b.Append(s[ i*3 + 1 ]);	
					s_pw_b.Append(s[ i*3 + 2 ]);
					s_pw_b.Append(s[ i*3]);
				}else{
					s_pw_b.Append(s[ i*3  ]);
					s_pw_b.Append(s[ i*3 + 1 ]);	
					s_pw_b.Append(s[ i*3 + 2]);	
				}
			}
			
			return s_pw_b.ToString();
		}
					
	}
}
