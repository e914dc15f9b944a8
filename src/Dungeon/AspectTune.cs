/*
 * Serializable pair of an aspect kind and a signed amount. Attributes adds it to its resist for
 * that kind.
 */
using System;
using QuareVia;
using UnityEngine;

namespace Dungeon{
	[Serializable]
	public struct AspectTune{
		// MEMBERS
		
			[SerializeField] private AspectInfo.Kind m_aspect;
			[SerializeField] private int m_tune;

		// ACCESSORS
		
			public AspectInfo.Kind aspect{get{ return m_aspect;}}
			public int tune{get{ return m_tune;}}
		
		// CREATION

			public AspectTune(AspectInfo.Kind aspect, int tune){
				m_aspect = aspect;
				m_tune = tune;
			}
	}
	
}
