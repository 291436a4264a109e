/*
 * Defines a summoned unit that reuses Minion's creation path. For team 0 it switches the material
 * to a shader variant whose name ends in the Clone suffix. It also sets up no skills of its own.
 */
using UnityEngine;

public class Clone : Minion
{
    static public readonly string shader_attachname = " Clone";
	static public new Unit Create( GameObject go , int iResIndex , GameController InGC , Unit InOwner , Skill skSummon )
	{
		Clone clone = go.AddComponent<Clone>();
		clone.Create( iResIndex , InGC , InOwner , skSummon );
		
		return clone;
	}

    protected override void InitShaderType()
    {
        if( GetMaterial() != null && GetTeamIndex() == 0 )
        {
            // For a shader named "X", the lookup is for "X Clone", because the suffix carries its
            // own leading space; the base shader setup then runs for every team.
            var new_shader_name = Utility.Game.AppendString(GetMaterial().shader.name, shader_attachname);
            GetMaterial().shader = Shader.Find(new_shader_name);
        }

        base.InitShaderType();
    }

    public float fStatRate = 1.0f;

    /// <summary>
    /// Minion.Create calls InitSkills as its last step, so this empty override leaves a clone with
    /// no skill setup.
    /// </summary>
    protected override void InitSkills()
    {
    }

}
