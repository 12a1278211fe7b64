/*
 * Holds optional filters on list names, rule sets, protection classes and procedures, plus an
 * optional predicate on the procedure, and tests one combination of values against them. Check
 * ANDs one condition per dimension. A dimension is skipped when either its filter or the passed
 * value is null, so an instance built with no arguments accepts everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Application.Procedure;

namespace RENRIDOR.App.Forms.Tests
{
    public class Approval
    {
        private List<string> lists;
        private List<RuleSet> ruleSets;
        private List<ProtectionClass> protectionClasses;
        private List<Procedure> procedures;
        /// <summary>
        /// A predicate run against the procedure alone, on top of the membership filter; null adds
        /// no condition.
        /// </summary>
        private Func<Procedure, bool> expression;

        public List<string> Lists
        {
            get { return lists; }
            set { lists = value; }
        }
        public List<RuleSet> RSs
        {
            get { return ruleSets; }
            set { ruleSets = value; }
        }
        public List<ProtectionClass> PKs
        {
            get { return protectionClasses; }
            set { protectionClasses = value; }
        }
        public List<Procedure> Procdures
        {
            get { return procedures; }
            set { procedures = value; }
        }
        public Func<Procedure, bool> Expression
        {
            get { return expression; }
            set { expression = value; }
        }
        public Approval(List<string> lists = null, List<RuleSet> rss = null, List<ProtectionClass> pcs = null, List<Procedure> procedures = null)
        {
            Lists = lists;
            RSs = rss;
            PKs = pcs;
            Procdures = procedures;
            Expression = null;
        }
        /// <summary>
        /// Each non-null argument becomes a one-element list. A null argument stays null, so that
        /// dimension is not filtered.
        /// </summary>
        public Approval(string list = null, RuleSet rs = null, ProtectionClass pc = null, Procedure procedure = null) : this(list == null ? null : new List<string>() { list }, rs == null ? null : new List<RuleSet>() { rs }, pc == null ? null : new List<ProtectionClass>() { pc }, procedure == null ? null : new List<Procedure>() { procedure })
        {
        }
        public Approval(List<string> lists, List<RuleSet> rss, List<ProtectionClass> pcs, List<Procedure> procedures, Func<Procedure, bool> expression) : this(lists, rss, pcs, procedures)
        {
            Expression = expression;
        }
        public Approval(string list, RuleSet rs, ProtectionClass pc, Procedure procedure, Func<Procedure, bool> expression) : this(list, rs, pc, procedure)
        {
            Expression = expression;
        }
        public bool Check(string list, RuleSet ruleSet, ProtectionClass protectionClass, Procedure procedure)
        {
            bool returnValue = true;
            // Matching is by prefix: filter entry "AB" accepts list "ABC" but not "XAB". A
            // non-null but empty Lists rejects every non-null list, because Any returns false.
            returnValue &= (list == null || Lists == null) || Lists.Any((l) => list.StartsWith(l));
            // Membership here and below uses the element types' Equals.
            returnValue &= (ruleSet == null || RSs == null) || RSs.Contains(ruleSet);
            returnValue &= (protectionClass == null || PKs == null) || PKs.Contains(protectionClass);
            returnValue &= (procedure == null || Procdures == null) || Procdures.Contains(procedure);
            // Wraps the procedure in a one-element list so Where can apply the predicate. The
            // count is 1 exactly when the predicate returns true.
            returnValue &= (procedure == null || Expression == null) || new List<Procedure>() { procedure }.Where(Expression).Count() > 0;
            return returnValue;
        }
    }
}
