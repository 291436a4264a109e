/*
 * Pools instantiated meshes (GameObjects) and materials by resource path. Each path maps to a list
 * of elements, and each element is marked either in use or idle. GetMesh and GetMtrl hand out the
 * first idle element for a path, or create a new one through ResourceManager. ReturnMesh and
 * ReturnMtrl restore the object's saved state and mark it idle; when LoadingController.LoadMapInfo
 * is null they then call DestroyUnused, which destroys idle elements of every path. The lazily
 * built singleton owns a persistent "MeshPoolObject" under which returned meshes are parked, and
 * Clear destroys all of it and drops the singleton, so the next instance access builds a fresh
 * pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshPool
{
	/// <summary>
	/// Wraps one pooled object with its in-use flag, and marks the object to survive scene loads as
	/// soon as it is wrapped.
	/// </summary>
	private class PoolElement
	{
		public UnityEngine.Object obj;
		private int iRefTotalCount;
		private bool bIsUse;
		
		public PoolElement (UnityEngine.Object go, bool bUse)
		{
			this.obj = go;
			this.isUse = bUse;
			GameObject.DontDestroyOnLoad(this.obj);
		}

		/// <summary>
		/// Setting the flag to true also increments iRefTotalCount, so the count includes the
		/// construction of an element created in use.
		/// </summary>
		public virtual bool isUse {
			get {
				return this.bIsUse;
			}
			set {
				this.bIsUse = value;
				if( this.bIsUse == true )
					this.iRefTotalCount += 1;
			}
		}

		public virtual void Destroy ()
		{
			if (this.obj != null) {				
				GameObject.DestroyImmediate (this.obj);
			}
			this.obj = null;
		}

		public bool IsShouldBeAlive()
		{
			return true;
		}
		
		public virtual void Return (bool bClearEffect = false)
		{
			this.isUse = false;
		}
	}

	/// <summary>
	/// Remembers the transform and CharacterController step offset that a mesh had when GetMesh
	/// created it, so Return can put them back before the next reuse.
	/// </summary>
	private class MeshElement : PoolElement
	{
		public Vector3	vLocalPosition;
		public Vector3	vLocalScale;
		public Vector3	vLocalRotation;
		public float	fStepOffset;
		
		public MeshElement (UnityEngine.Object go, bool bUse) : base(go, bUse)
		{

		}

		/// <summary>
		/// Attached effects are cleared while the object still exists, before the base call
		/// destroys it and nulls the reference.
		/// </summary>
		public override void Destroy () 
		{
			if (this.obj != null) {
				GameObject Obj = (GameObject)this.obj;
	
				ClearAttachedEffects(Obj);
			}
			base.Destroy ();
		}

		public override void Return (bool bClearEffect = false)
		{
			// The base call only clears the in-use flag; the bClearEffect flag is handled at the
			// end of this method.
			base.Return();
			
			GameObject Obj = (GameObject)this.obj;
			
			// Returned meshes are parked under the pool's persistent object; after Clear has
			// nulled it, they are detached to the scene root instead.
			if (MeshPool.poolObject != null) {
				Obj.transform.parent = MeshPool.poolObject.transform;
			} else {
				Obj.transform.parent = null;
			}

			Obj.transform.localPosition = vLocalPosition;
			Obj.transform.localScale = vLocalScale;
			Obj.transform.localEulerAngles = vLocalRotation;
			Obj.SetActive (false);
			// ActionController and DamageAnimationController are re-enabled, so a reused mesh
			// starts with both active whatever state its previous user left them in.
			ActionController actionController = Obj.GetComponent<ActionController>();
			if(actionController != null)
			{
				actionController.enabled = true;
			}
			
			DamageAnimationController damageController = Obj.GetComponent<DamageAnimationController>();
			if(damageController != null)
			{
				damageController.enabled = true;
			}
			
			CharacterController characterController = Obj.GetComponent<CharacterController>();
			if(characterController != null)
			{
				characterController.stepOffset = fStepOffset;
			}
			
			if(bClearEffect)
				ClearAttachedEffects(Obj);
		}
	}

	/// <summary>
	/// Records the shader name a material had at creation; Return reassigns that shader, looked up
	/// by name, undoing any shader swap made while the material was in use.
	/// </summary>
	private class MtrlElement : PoolElement
	{
		public string 	shaderName;
		
		public MtrlElement (UnityEngine.Object go, bool bUse) : base(go, bUse)
		{
		}

		public override void Return (bool bClearEffect = false)
		{
			base.Return();
			
			Material Mtrl = (Material)this.obj;
			
			Mtrl.shader = Shader.Find(this.shaderName);
		}
	};

	Dictionary<string, List<MeshElement>> DicMeshPools = new Dictionary<string, List<MeshElement> >();
	Dictionary<string, List<MtrlElement>> DicMtrlPools = new Dictionary<string, List<MtrlElement> >();

	static MeshPool mp;
	static GameObject PoolObject;

	protected MeshPool()
	{		
		PoolObject = new GameObject("MeshPoolObject");
		UnityEngine.Object.DontDestroyOnLoad(PoolObject);
	}

	public static MeshPool instance {
		get {
			if (mp == null) {
				mp = new MeshPool();
			}
			return mp;
		}
	}
	
	public static GameObject poolObject
	{
		get {
			return PoolObject;
		}
	}
	
	public void Print()
	{
	}

	/// <summary>
	/// Writes the limit to the shader of each pooled material, whether in use or idle; materials
	/// created later are not touched.
	/// </summary>
	public void SetShaderLOD(int iShaderLod)
	{
        foreach (KeyValuePair<string, List<MtrlElement>> item in DicMtrlPools)
        {			
			for( int i=0; i<item.Value.Count; ++i )
			{				
				Material mtrlObject = item.Value[i].obj as Material;
				mtrlObject.shader.maximumLOD = iShaderLod;
			}		
		}
	}

	/// <summary>
	/// Counts in-use mesh elements across all paths; ReturnMesh compares this total with its cache
	/// threshold.
	/// </summary>
	int GetNum_UsingMesh()
	{
		int iCount = 0;
		
        foreach (KeyValuePair<string, List<MeshElement>> item in DicMeshPools)
        {			
			for( int i=0; i<item.Value.Count; ++i )
			{			
				if(item.Value[i].isUse)
				{
					++iCount;
				}
			}
		}
		
		return iCount;
	}

	public void DestroyUnused()
	{		
		{			
	        foreach (KeyValuePair<string, List<MeshElement>> item in DicMeshPools)
	        {			
				int i=0;
				// The index advances only when an element is kept, because RemoveAt shifts the
				// rest down; for [idle, idle, used], index 0 is removed twice and the used element
				// is then kept.
				while( i<item.Value.Count )
				{				
					if( !item.Value[i].isUse )
					{						
						item.Value[i].Destroy ();
						item.Value.RemoveAt(i);
					}
					else
					{
						++i;
					}
				}
			}
		}
		
		{			
	   		foreach (KeyValuePair<string, List<MtrlElement>> item in DicMtrlPools)
	        {
				int i=0;
				while( i<item.Value.Count )
				{
					if( !item.Value[i].isUse )
					{						
						item.Value[i].Destroy ();
						item.Value.RemoveAt( i );
					}
					else
						++i;
				}
			}
		}
		
		LoadingController.GarbageCollect( false );
	}
	
	/// <summary>
	/// Marks every mesh and material idle and restores its saved state, but destroys nothing, so
	/// the objects stay pooled for reuse.
	/// </summary>
	public void ReturnAll( bool bClearEffect=false )
	{		
        foreach (KeyValuePair<string, List<MeshElement>> item in DicMeshPools)
        {
			for( int i=0; i<item.Value.Count; ++i )
			{				
				item.Value[i].Return( bClearEffect );
			}
		}
		
		foreach (KeyValuePair<string, List<MtrlElement>> item in DicMtrlPools)
        {
			for( int i=0; i<item.Value.Count; ++i )
			{
				item.Value[i].Return( bClearEffect );
			}
		}
	}

	public void Clear()
	{
        foreach (KeyValuePair<string, List<MeshElement>> item in DicMeshPools)
        {
			for( int i=0; i<item.Value.Count; ++i )
			{
				item.Value[i].Destroy();
			}
		}
		DicMeshPools.Clear();	
		
		foreach (KeyValuePair<string, List<MtrlElement>> item in DicMtrlPools)
        {
			for( int i=0; i<item.Value.Count; ++i )
			{
				item.Value[i].Destroy();
			}
		}
		
		DicMtrlPools.Clear();			
		
		// Dropping PoolObject and mp here means that MeshPool.instance afterwards constructs a new
		// pool with a new parent object.
		UnityEngine.Object.DestroyImmediate(PoolObject);
		PoolObject = null;
		
		mp = null;
	}

	public void GarbageCollect()
	{		
		{			
	        foreach (KeyValuePair<string, List<MeshElement>> item in DicMeshPools)
	        {			
				int i=0;
				// Uses the same removal loop as DestroyUnused, but elements are kept or dropped by
				// IsShouldBeAlive instead of by the in-use flag, and no collection is requested.
				while( i<item.Value.Count )
				{				
					if( !item.Value[i].IsShouldBeAlive() )
					{						
						item.Value[i].Destroy ();
						item.Value.RemoveAt(i);
					}
					else
					{
						++i;
					}
				}
			}
		}
		
		{			
	   		foreach (KeyValuePair<string, List<MtrlElement>> item in DicMtrlPools)
	        {
				int i=0;
				while( i<item.Value.Count )
				{
					if( !item.Value[i].IsShouldBeAlive() )
					{						
						item.Value[i].Destroy ();
						item.Value.RemoveAt( i );
					}
					else
						++i;
				}
			}
		}
	}

	/// <summary>
	/// Hands out the first idle material for the path, or creates one. A new element starts in use,
	/// like a reused one, so it is not handed out again while still referenced.
	/// </summary>
	public Material GetMtrl (string path, bool bUse=false)
	{
		// The list for a path is created on first request and stays, even empty, when creation
		// fails and null is returned.
		if (!DicMtrlPools.ContainsKey(path)) {
			DicMtrlPools.Add(path, new List<MtrlElement>());
		}
		
		List<MtrlElement> list = DicMtrlPools[path];
		for (int i = 0; i < list.Count; ++i) 
		{			
			if (!list[i].isUse) {				
				list[i].isUse = true;
				return (Material)list[i].obj;
			}
		}
		
		Material Mtrl = ResourceManager.CreateMtrl(path);
		if( Mtrl == null )
		{			
			return null;
		}
		MtrlElement ge = new MtrlElement (Mtrl, true);
		ge.shaderName = Mtrl.shader.name;
		list.Add(ge);
		return Mtrl;
	}
	
	
	public void ReturnMtrl(string path, UnityEngine.Object go)
	{
		if (!DicMtrlPools.ContainsKey(path)) {
			return;
		}
		List<MtrlElement> list = DicMtrlPools[path];
		for (int i = 0; i < list.Count; ++i) {			
			// Elements are matched by reference; an object not found in the path's list is
			// ignored.
			if (list[i].obj == go) {
				list[i].Return();				
				break;
			}
		}			
		
		// DestroyUnused destroys idle elements of all paths, including the material just returned,
		// so outside map loading a returned material is not kept for reuse.
		if (LoadingController.LoadMapInfo == null)
		{				
			DestroyUnused();
		}
	}
	
    public GameObject GetMesh(string path, bool bUse = false)
	{
		if (!DicMeshPools.ContainsKey(path)) {
			DicMeshPools.Add(path, new List<MeshElement>());
		}
		List<MeshElement> list = DicMeshPools[path];
		
		GameObject go = null;
		for (int i = 0; i < list.Count; ++i) {
			
			if (!list[i].isUse) {
				go = (GameObject)list[i].obj;
			
				// Idle meshes are inactive after Return, so a reused one is switched back on
				// before being handed out.
				if( !go.activeSelf )
					go.SetActive( true );
				
				list[i].isUse = true;
				
				return go;
			}
		}
		
		go = ResourceManager.CreateMesh (path);
		
		if( go == null )
		{			
			return null;
		}
		
		MeshElement ge = new MeshElement (go, true);
		ge.vLocalPosition = go.transform.localPosition;
		ge.vLocalRotation = go.transform.localEulerAngles;
		ge.vLocalScale	  = go.transform.localScale;
		
		CharacterController characterController = go.GetComponent<CharacterController>();
		if( characterController != null )
		{
			ge.fStepOffset = characterController.stepOffset;
		}
		
		list.Add(ge);
		
		return go;
	}

	public void ReturnMesh (string path, GameObject go, int iCachedCount=0)
	{
		if (!DicMeshPools.ContainsKey(path)) {
			return;
		}
		List<MeshElement> list = DicMeshPools[path];
		for (int i = 0; i < list.Count; ++i) {			
			if (list[i].obj == go) {
				list[i].Return();				
				break;
			}
		}			
		
		if (LoadingController.LoadMapInfo == null)
		{
			// A positive iCachedCount skips the purge while the meshes in use number at most that
			// many; with iCachedCount 10, 7 in use keeps the idle meshes and 12 in use destroys
			// them.
			if( iCachedCount > 0 )
			{
				int iCur = GetNum_UsingMesh();
				if( iCur <= iCachedCount )
					return;
			}
			
			DestroyUnused();
		}
	}
	
	/// <summary>
	/// Clears the ActionController data and turns off each Effect returned by
	/// GetComponentsInChildren, which by default skips inactive children.
	/// </summary>
	public static void ClearAttachedEffects(GameObject go)
	{
		ActionController actionController = go.GetComponent<ActionController>();
		if(actionController != null)
		{
			actionController.ClearData();
		}
		
		Effect[] lstEffects = go.GetComponentsInChildren<Effect>();
		if(lstEffects != null)
		{
			for(int i=0; i<lstEffects.Length; ++i)
			{
				lstEffects[i].TurnOffEffect(0.0f, false);
			}
		}
	}
}
