/*
 * Checks staff logins against stored passwords and splits an organisation privilege string into
 * company ids and organisation ids. The privilege string is a comma-separated list of integers.
 * Negative values mark companies and positive values mark organisations, and each filter method
 * returns one kind as a comma-joined string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNex.IService;
using MiveNex.DBProvider;
using MiveNex.Util;
using MiveNex.Entity;
using System.Linq.Expressions;

namespace MiveNex.Service
{
    public class StaffService : IStaffService
    {
        IStaffProvider provider;        

        public StaffService(IStaffProvider staffProvider)
        {
            provider = staffProvider;
        }       


        public MiveNex.Entity.StaffEntity CheckLogin(string staffNo,string password)
        {
            //验证工号账户有效性
            StaffEntity staff = provider.FindByStaffNoEntity(staffNo);
            if (staff != null)
            {
                //密码验证
                string inputPassword = DESEncrypt.Encrypt(password.ToLower()).ToLower();
                if (inputPassword == staff.PASSWORD)
                {
                    return staff;
                }
                else
                {
                    throw new Exception("密码和账户名不匹配");
                } 
            }
            else
            {
                throw new Exception("账户不存在，请重新输入");
            }   
            
        }

        public string FilterCompanyIds(string organPrivs)
        {
            List<int> companyList = new List<int>();
            string[] orgStrArr = organPrivs.ToArrayStringRemoveEmpty(',');
            foreach (string orgStr in orgStrArr)
            {
                var organ_id = orgStr.ToInt();
                // Companies are stored negated and are restored to positive values. For "-12,5,-3"
                // this returns "12,3". Zero is dropped by both filters.
                if (organ_id < 0)
                {
                    companyList.Add(-1 * organ_id);
                }
            }
            return String.Join(",", companyList.ToArray());
        }

        public string FilterOrganIds(string organPrivs)
        {
            List<int> organList = new List<int>();
            string[] orgStrArr = organPrivs.ToArrayStringRemoveEmpty(',');
            foreach (string orgStr in orgStrArr)
            {
                var organId = orgStr.ToInt();
                // Uses the same input as the company filter but keeps the positive ids. For
                // "-12,5,-3" this returns "5", and an input with no positive entries gives an
                // empty string.
                if (organId > 0)
                {
                    organList.Add(organId);
                }
            }
            return String.Join(",", organList.ToArray());
        }
    }
}
