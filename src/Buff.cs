// A buff on a unit is the skill that casts it: Unit.Buffer holds Skills, and callers name an entry Buff.
global using Buff = Skill;
